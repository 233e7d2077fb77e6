/*
 * A WPF user control that draws a custom window header and lets callers configure its text, emoji,
 * styling, right-side content and up to five extra buttons through dependency properties, each
 * registered by Reg with a default. Click handlers for close, minimize and the five extra buttons
 * raise the matching events. Close and minimize can then act on the host window found through
 * Window.GetWindow, depending on CloseOnlyRaisesEvent and AutoHandleWindowButtons. A left-button
 * press on the header border starts a window drag unless dragging is disabled, the press is part
 * of a double click, or it came from a button. Every handler wraps its work in an empty catch, so
 * an exception from a subscriber or a window call stops that handler silently and never reaches
 * the input pipeline.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EcoTitleBarLib
{
    public partial class EcoTitleBarControl : UserControl
    {
        private DateTime _ultimoClickHeaderTouch = DateTime.MinValue;

        public EcoTitleBarControl()
        {
            // Loads the markup half of this partial class. The click and mouse handlers below are
            // attached there, since nothing in this code subscribes them.
            InitializeComponent();
        }

        /// <summary>
        /// Reg infers the property type from its default argument, so the string default here makes
        /// Title a string property, and the getter's cast has to match that type.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            Reg("Title", "Título");

        public static readonly DependencyProperty EmojiProperty =
            Reg("Emoji", "📦");

        public static readonly DependencyProperty ShowEmojiProperty =
            Reg("ShowEmoji", true);

        public static readonly DependencyProperty ShowCloseButtonProperty =
            Reg("ShowCloseButton", true);

        public static readonly DependencyProperty ShowMinimizeButtonProperty =
            Reg("ShowMinimizeButton", false);

        /// <summary>
        /// The type argument is explicit because a bare null gives the compiler no type to infer.
        /// Without it the property type could not be object.
        /// </summary>
        public static readonly DependencyProperty RightButtonsContentProperty =
            Reg<object>("RightButtonsContent", null);

        /// <summary>
        /// The default must be a double literal. Writing 22 would register an Int32 property, and
        /// the double cast in TitleFontSize's getter would then throw.
        /// </summary>
        public static readonly DependencyProperty TitleFontSizeProperty =
            Reg("TitleFontSize", 22.0);

        public static readonly DependencyProperty EmojiFontSizeProperty =
            Reg("EmojiFontSize", 24.0);

        /// <summary>
        /// PropertyMetadata keeps this single FontFamily instance as the default shared by every
        /// EcoTitleBarControl, not a fresh one per control.
        /// </summary>
        public static readonly DependencyProperty TitleFontFamilyProperty =
            Reg("TitleFontFamily", new FontFamily("Bahnschrift"));

        public static readonly DependencyProperty TitleFontWeightProperty =
            Reg("TitleFontWeight", FontWeights.Bold);

        /// <summary>
        /// Reg&lt;Brush&gt; is explicit because Brushes.White is a SolidColorBrush. An inferred
        /// SolidColorBrush property type would reject a gradient or image brush assigned later.
        /// </summary>
        public static readonly DependencyProperty TitleForegroundProperty =
            Reg<Brush>("TitleForeground", Brushes.White);

        public static readonly DependencyProperty SubtitleProperty =
            Reg("Subtitle", "");

        public static readonly DependencyProperty ShowSubtitleProperty =
            Reg("ShowSubtitle", false);

        public static readonly DependencyProperty SubtitleFontSizeProperty =
            Reg("SubtitleFontSize", 13.0);

        public static readonly DependencyProperty SubtitleFontFamilyProperty =
            Reg("SubtitleFontFamily", new FontFamily("Bahnschrift"));

        public static readonly DependencyProperty SubtitleFontWeightProperty =
            Reg("SubtitleFontWeight", FontWeights.SemiBold);

        public static readonly DependencyProperty SubtitleForegroundProperty =
            Reg<Brush>("SubtitleForeground", Brushes.White);

        public static readonly DependencyProperty RightTitleProperty =
            Reg("RightTitle", "");

        public static readonly DependencyProperty RightSubtitleProperty =
            Reg("RightSubtitle", "");

        public static readonly DependencyProperty ShowRightContextProperty =
            Reg("ShowRightContext", false);

        /// <summary>
        /// The hex string is parsed once during static initialization. ConvertFromString returns
        /// object, so the cast to Color is required before wrapping it in a brush.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty =
            Reg<Brush>("HeaderBackground", new SolidColorBrush((Color)ColorConverter.ConvertFromString("#055A1C")));

        /// <summary>
        /// A single-value CornerRadius rounds all four corners by 10.
        /// </summary>
        public static readonly DependencyProperty HeaderCornerRadiusProperty =
            Reg("HeaderCornerRadius", new CornerRadius(10));

        /// <summary>
        /// Thickness takes left, top, right, bottom, so this gives 14 horizontally and 12
        /// vertically.
        /// </summary>
        public static readonly DependencyProperty HeaderPaddingProperty =
            Reg("HeaderPadding", new Thickness(14, 12, 14, 12));

        /// <summary>
        /// When true, close and minimize act on the host window after their events have been
        /// raised.
        /// </summary>
        public static readonly DependencyProperty AutoHandleWindowButtonsProperty =
            Reg("AutoHandleWindowButtons", true);

        /// <summary>
        /// Checked before AutoHandleWindowButtons in the close path only: when true, close raises
        /// CloseRequested and stops. Minimize ignores this flag.
        /// </summary>
        public static readonly DependencyProperty CloseOnlyRaisesEventProperty =
            Reg("CloseOnlyRaisesEvent", false);

        /// <summary>
        /// The first check in MainBorder_MouseLeftButtonDown: false turns off dragging entirely,
        /// before any other test runs.
        /// </summary>
        public static readonly DependencyProperty AllowWindowDragProperty =
            Reg("AllowWindowDrag", true);

        /// <summary>
        /// The five extra-button slots each repeat the same eight properties: visibility, key,
        /// emoji, title, subtitle, background, text brush and emoji brush. ShowBotonN defaults to
        /// false, so every slot stays off until enabled.
        /// </summary>
        public static readonly DependencyProperty ShowBoton1Property =
            Reg("ShowBoton1", false);

        public static readonly DependencyProperty Boton1ClaveProperty =
            Reg("Boton1Clave", "Boton1");

        public static readonly DependencyProperty Boton1EmojiProperty =
            Reg("Boton1Emoji", "🔘");

        public static readonly DependencyProperty Boton1TituloProperty =
            Reg("Boton1Titulo", "Botón 1");

        public static readonly DependencyProperty Boton1SubtituloProperty =
            Reg("Boton1Subtitulo", "");

        /// <summary>
        /// Declared as Brush for the same reason as TitleForeground, so any brush kind can replace
        /// the white default.
        /// </summary>
        public static readonly DependencyProperty Boton1FondoProperty =
            Reg<Brush>("Boton1Fondo", Brushes.White);

        public static readonly DependencyProperty Boton1ForegroundTextProperty =
            Reg<Brush>("Boton1ForegroundText", Brushes.Black);

        public static readonly DependencyProperty Boton1EmojiForegroundProperty =
            Reg<Brush>("Boton1EmojiForeground", Brushes.Black);

        public static readonly DependencyProperty ShowBoton2Property =
            Reg("ShowBoton2", false);

        public static readonly DependencyProperty Boton2ClaveProperty =
            Reg("Boton2Clave", "Boton2");

        public static readonly DependencyProperty Boton2EmojiProperty =
            Reg("Boton2Emoji", "🔘");

        public static readonly DependencyProperty Boton2TituloProperty =
            Reg("Boton2Titulo", "Botón 2");

        public static readonly DependencyProperty Boton2SubtituloProperty =
            Reg("Boton2Subtitulo", "");

        public static readonly DependencyProperty Boton2FondoProperty =
            Reg<Brush>("Boton2Fondo", Brushes.White);

        public static readonly DependencyProperty Boton2ForegroundTextProperty =
            Reg<Brush>("Boton2ForegroundText", Brushes.Black);

        public static readonly DependencyProperty Boton2EmojiForegroundProperty =
            Reg<Brush>("Boton2EmojiForeground", Brushes.Black);

        public static readonly DependencyProperty ShowBoton3Property =
            Reg("ShowBoton3", false);

        public static readonly DependencyProperty Boton3ClaveProperty =
            Reg("Boton3Clave", "Boton3");

        public static readonly DependencyProperty Boton3EmojiProperty =
            Reg("Boton3Emoji", "🔘");

        public static readonly DependencyProperty Boton3TituloProperty =
            Reg("Boton3Titulo", "Botón 3");

        public static readonly DependencyProperty Boton3SubtituloProperty =
            Reg("Boton3Subtitulo", "");

        public static readonly DependencyProperty Boton3FondoProperty =
            Reg<Brush>("Boton3Fondo", Brushes.White);

        public static readonly DependencyProperty Boton3ForegroundTextProperty =
            Reg<Brush>("Boton3ForegroundText", Brushes.Black);

        public static readonly DependencyProperty Boton3EmojiForegroundProperty =
            Reg<Brush>("Boton3EmojiForeground", Brushes.Black);

        public static readonly DependencyProperty ShowBoton4Property =
            Reg("ShowBoton4", false);

        public static readonly DependencyProperty Boton4ClaveProperty =
            Reg("Boton4Clave", "Boton4");

        public static readonly DependencyProperty Boton4EmojiProperty =
            Reg("Boton4Emoji", "🔘");

        public static readonly DependencyProperty Boton4TituloProperty =
            Reg("Boton4Titulo", "Botón 4");

        public static readonly DependencyProperty Boton4SubtituloProperty =
            Reg("Boton4Subtitulo", "");

        public static readonly DependencyProperty Boton4FondoProperty =
            Reg<Brush>("Boton4Fondo", Brushes.White);

        public static readonly DependencyProperty Boton4ForegroundTextProperty =
            Reg<Brush>("Boton4ForegroundText", Brushes.Black);

        public static readonly DependencyProperty Boton4EmojiForegroundProperty =
            Reg<Brush>("Boton4EmojiForeground", Brushes.Black);

        public static readonly DependencyProperty ShowBoton5Property =
            Reg("ShowBoton5", false);

        public static readonly DependencyProperty Boton5ClaveProperty =
            Reg("Boton5Clave", "Boton5");

        public static readonly DependencyProperty Boton5EmojiProperty =
            Reg("Boton5Emoji", "🔘");

        public static readonly DependencyProperty Boton5TituloProperty =
            Reg("Boton5Titulo", "Botón 5");

        public static readonly DependencyProperty Boton5SubtituloProperty =
            Reg("Boton5Subtitulo", "");

        public static readonly DependencyProperty Boton5FondoProperty =
            Reg<Brush>("Boton5Fondo", Brushes.White);

        public static readonly DependencyProperty Boton5ForegroundTextProperty =
            Reg<Brush>("Boton5ForegroundText", Brushes.Black);

        public static readonly DependencyProperty Boton5EmojiForegroundProperty =
            Reg<Brush>("Boton5EmojiForeground", Brushes.Black);

        /// <summary>
        /// Raised before the window is closed. Sender is this control, and the args are the
        /// original click args, already marked Handled.
        /// </summary>
        public event RoutedEventHandler CloseRequested;
        public event RoutedEventHandler MinimizeRequested;

        /// <summary>
        /// Unlike CloseRequested and MinimizeRequested, these events pass the clicked element as
        /// sender. Handlers can read it to tell which visual fired.
        /// </summary>
        public event RoutedEventHandler Boton1Requested;
        public event RoutedEventHandler Boton2Requested;
        public event RoutedEventHandler Boton3Requested;
        public event RoutedEventHandler Boton4Requested;
        public event RoutedEventHandler Boton5Requested;

        /// <summary>
        /// Registers a dependency property owned by EcoTitleBarControl, with T as its type and
        /// value as its default, and no change callback or coercion. The name must match the CLR
        /// wrapper for XAML to find it. Registering the same name twice for this owner throws
        /// during type initialization.
        /// </summary>
        private static DependencyProperty Reg<T>(string name, T value)
        {
            return DependencyProperty.Register(
                name,
                typeof(T),
                typeof(EcoTitleBarControl),
                new PropertyMetadata(value));
        }

        /// <summary>
        /// Each wrapper only forwards to GetValue and SetValue. XAML and bindings set the
        /// dependency property directly and bypass the wrapper, so logic added to a setter would
        /// not run for them.
        /// </summary>
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string Emoji
        {
            get => (string)GetValue(EmojiProperty);
            set => SetValue(EmojiProperty, value);
        }

        public bool ShowEmoji
        {
            get => (bool)GetValue(ShowEmojiProperty);
            set => SetValue(ShowEmojiProperty, value);
        }

        public bool ShowCloseButton
        {
            get => (bool)GetValue(ShowCloseButtonProperty);
            set => SetValue(ShowCloseButtonProperty, value);
        }

        public bool ShowMinimizeButton
        {
            get => (bool)GetValue(ShowMinimizeButtonProperty);
            set => SetValue(ShowMinimizeButtonProperty, value);
        }

        /// <summary>
        /// Typed object so arbitrary content can be supplied. Its default is null.
        /// </summary>
        public object RightButtonsContent
        {
            get => GetValue(RightButtonsContentProperty);
            set => SetValue(RightButtonsContentProperty, value);
        }

        public double TitleFontSize
        {
            get => (double)GetValue(TitleFontSizeProperty);
            set => SetValue(TitleFontSizeProperty, value);
        }

        public double EmojiFontSize
        {
            get => (double)GetValue(EmojiFontSizeProperty);
            set => SetValue(EmojiFontSizeProperty, value);
        }

        public FontFamily TitleFontFamily
        {
            get => (FontFamily)GetValue(TitleFontFamilyProperty);
            set => SetValue(TitleFontFamilyProperty, value);
        }

        public FontWeight TitleFontWeight
        {
            get => (FontWeight)GetValue(TitleFontWeightProperty);
            set => SetValue(TitleFontWeightProperty, value);
        }

        public Brush TitleForeground
        {
            get => (Brush)GetValue(TitleForegroundProperty);
            set => SetValue(TitleForegroundProperty, value);
        }

        public string Subtitle
        {
            get => (string)GetValue(SubtitleProperty);
            set => SetValue(SubtitleProperty, value);
        }

        public bool ShowSubtitle
        {
            get => (bool)GetValue(ShowSubtitleProperty);
            set => SetValue(ShowSubtitleProperty, value);
        }

        public double SubtitleFontSize
        {
            get => (double)GetValue(SubtitleFontSizeProperty);
            set => SetValue(SubtitleFontSizeProperty, value);
        }

        public FontFamily SubtitleFontFamily
        {
            get => (FontFamily)GetValue(SubtitleFontFamilyProperty);
            set => SetValue(SubtitleFontFamilyProperty, value);
        }

        public FontWeight SubtitleFontWeight
        {
            get => (FontWeight)GetValue(SubtitleFontWeightProperty);
            set => SetValue(SubtitleFontWeightProperty, value);
        }

        public Brush SubtitleForeground
        {
            get => (Brush)GetValue(SubtitleForegroundProperty);
            set => SetValue(SubtitleForegroundProperty, value);
        }

        public string RightTitle
        {
            get => (string)GetValue(RightTitleProperty);
            set => SetValue(RightTitleProperty, value);
        }

        public string RightSubtitle
        {
            get => (string)GetValue(RightSubtitleProperty);
            set => SetValue(RightSubtitleProperty, value);
        }

        public bool ShowRightContext
        {
            get => (bool)GetValue(ShowRightContextProperty);
            set => SetValue(ShowRightContextProperty, value);
        }

        public Brush HeaderBackground
        {
            get => (Brush)GetValue(HeaderBackgroundProperty);
            set => SetValue(HeaderBackgroundProperty, value);
        }

        public CornerRadius HeaderCornerRadius
        {
            get => (CornerRadius)GetValue(HeaderCornerRadiusProperty);
            set => SetValue(HeaderCornerRadiusProperty, value);
        }

        public Thickness HeaderPadding
        {
            get => (Thickness)GetValue(HeaderPaddingProperty);
            set => SetValue(HeaderPaddingProperty, value);
        }

        /// <summary>
        /// Defaults to true, which means close and minimize act on the window unless a caller turns
        /// this off.
        /// </summary>
        public bool AutoHandleWindowButtons
        {
            get => (bool)GetValue(AutoHandleWindowButtonsProperty);
            set => SetValue(AutoHandleWindowButtonsProperty, value);
        }

        public bool CloseOnlyRaisesEvent
        {
            get => (bool)GetValue(CloseOnlyRaisesEventProperty);
            set => SetValue(CloseOnlyRaisesEventProperty, value);
        }

        public bool AllowWindowDrag
        {
            get => (bool)GetValue(AllowWindowDragProperty);
            set => SetValue(AllowWindowDragProperty, value);
        }

        public bool ShowBoton1
        {
            get => (bool)GetValue(ShowBoton1Property);
            set => SetValue(ShowBoton1Property, value);
        }

        public string Boton1Clave
        {
            get => (string)GetValue(Boton1ClaveProperty);
            set => SetValue(Boton1ClaveProperty, value);
        }

        public string Boton1Emoji
        {
            get => (string)GetValue(Boton1EmojiProperty);
            set => SetValue(Boton1EmojiProperty, value);
        }

        public string Boton1Titulo
        {
            get => (string)GetValue(Boton1TituloProperty);
            set => SetValue(Boton1TituloProperty, value);
        }

        public string Boton1Subtitulo
        {
            get => (string)GetValue(Boton1SubtituloProperty);
            set => SetValue(Boton1SubtituloProperty, value);
        }

        public Brush Boton1Fondo
        {
            get => (Brush)GetValue(Boton1FondoProperty);
            set => SetValue(Boton1FondoProperty, value);
        }

        public Brush Boton1ForegroundText
        {
            get => (Brush)GetValue(Boton1ForegroundTextProperty);
            set => SetValue(Boton1ForegroundTextProperty, value);
        }

        public Brush Boton1EmojiForeground
        {
            get => (Brush)GetValue(Boton1EmojiForegroundProperty);
            set => SetValue(Boton1EmojiForegroundProperty, value);
        }

        /// <summary>
        /// Forwards the click unchanged to Boton1Requested. It does not set Handled, so the Click
        /// event keeps bubbling to ancestors afterwards. If one subscriber throws, the multicast
        /// call stops there, later subscribers are skipped, and the empty catch drops the
        /// exception.
        /// </summary>
        private void BtnBoton1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The null-conditional invoke makes a click with no subscribers a no-op.
                Boton1Requested?.Invoke(sender, e);
            }
            catch
            {
            }
        }

        public bool ShowBoton2
        {
            get => (bool)GetValue(ShowBoton2Property);
            set => SetValue(ShowBoton2Property, value);
        }

        public string Boton2Clave
        {
            get => (string)GetValue(Boton2ClaveProperty);
            set => SetValue(Boton2ClaveProperty, value);
        }

        public string Boton2Emoji
        {
            get => (string)GetValue(Boton2EmojiProperty);
            set => SetValue(Boton2EmojiProperty, value);
        }

        public string Boton2Titulo
        {
            get => (string)GetValue(Boton2TituloProperty);
            set => SetValue(Boton2TituloProperty, value);
        }

        public string Boton2Subtitulo
        {
            get => (string)GetValue(Boton2SubtituloProperty);
            set => SetValue(Boton2SubtituloProperty, value);
        }

        public Brush Boton2Fondo
        {
            get => (Brush)GetValue(Boton2FondoProperty);
            set => SetValue(Boton2FondoProperty, value);
        }

        public Brush Boton2ForegroundText
        {
            get => (Brush)GetValue(Boton2ForegroundTextProperty);
            set => SetValue(Boton2ForegroundTextProperty, value);
        }

        public Brush Boton2EmojiForeground
        {
            get => (Brush)GetValue(Boton2EmojiForegroundProperty);
            set => SetValue(Boton2EmojiForegroundProperty, value);
        }

        public bool ShowBoton3
        {
            get => (bool)GetValue(ShowBoton3Property);
            set => SetValue(ShowBoton3Property, value);
        }

        public string Boton3Clave
        {
            get => (string)GetValue(Boton3ClaveProperty);
            set => SetValue(Boton3ClaveProperty, value);
        }

        public string Boton3Emoji
        {
            get => (string)GetValue(Boton3EmojiProperty);
            set => SetValue(Boton3EmojiProperty, value);
        }

        public string Boton3Titulo
        {
            get => (string)GetValue(Boton3TituloProperty);
            set => SetValue(Boton3TituloProperty, value);
        }

        public string Boton3Subtitulo
        {
            get => (string)GetValue(Boton3SubtituloProperty);
            set => SetValue(Boton3SubtituloProperty, value);
        }

        public Brush Boton3Fondo
        {
            get => (Brush)GetValue(Boton3FondoProperty);
            set => SetValue(Boton3FondoProperty, value);
        }

        public Brush Boton3ForegroundText
        {
            get => (Brush)GetValue(Boton3ForegroundTextProperty);
            set => SetValue(Boton3ForegroundTextProperty, value);
        }

        public Brush Boton3EmojiForeground
        {
            get => (Brush)GetValue(Boton3EmojiForegroundProperty);
            set => SetValue(Boton3EmojiForegroundProperty, value);
        }

        public bool ShowBoton4
        {
            get => (bool)GetValue(ShowBoton4Property);
            set => SetValue(ShowBoton4Property, value);
        }

        public string Boton4Clave
        {
            get => (string)GetValue(Boton4ClaveProperty);
            set => SetValue(Boton4ClaveProperty, value);
        }

        public string Boton4Emoji
        {
            get => (string)GetValue(Boton4EmojiProperty);
            set => SetValue(Boton4EmojiProperty, value);
        }

        public string Boton4Titulo
        {
            get => (string)GetValue(Boton4TituloProperty);
            set => SetValue(Boton4TituloProperty, value);
        }

        public string Boton4Subtitulo
        {
            get => (string)GetValue(Boton4SubtituloProperty);
            set => SetValue(Boton4SubtituloProperty, value);
        }

        public Brush Boton4Fondo
        {
            get => (Brush)GetValue(Boton4FondoProperty);
            set => SetValue(Boton4FondoProperty, value);
        }

        public Brush Boton4ForegroundText
        {
            get => (Brush)GetValue(Boton4ForegroundTextProperty);
            set => SetValue(Boton4ForegroundTextProperty, value);
        }

        public Brush Boton4EmojiForeground
        {
            get => (Brush)GetValue(Boton4EmojiForegroundProperty);
            set => SetValue(Boton4EmojiForegroundProperty, value);
        }

        public bool ShowBoton5
        {
            get => (bool)GetValue(ShowBoton5Property);
            set => SetValue(ShowBoton5Property, value);
        }

        public string Boton5Clave
        {
            get => (string)GetValue(Boton5ClaveProperty);
            set => SetValue(Boton5ClaveProperty, value);
        }

        public string Boton5Emoji
        {
            get => (string)GetValue(Boton5EmojiProperty);
            set => SetValue(Boton5EmojiProperty, value);
        }

        public string Boton5Titulo
        {
            get => (string)GetValue(Boton5TituloProperty);
            set => SetValue(Boton5TituloProperty, value);
        }

        public string Boton5Subtitulo
        {
            get => (string)GetValue(Boton5SubtituloProperty);
            set => SetValue(Boton5SubtituloProperty, value);
        }

        public Brush Boton5Fondo
        {
            get => (Brush)GetValue(Boton5FondoProperty);
            set => SetValue(Boton5FondoProperty, value);
        }

        public Brush Boton5ForegroundText
        {
            get => (Brush)GetValue(Boton5ForegroundTextProperty);
            set => SetValue(Boton5ForegroundTextProperty, value);
        }

        public Brush Boton5EmojiForeground
        {
            get => (Brush)GetValue(Boton5EmojiForegroundProperty);
            set => SetValue(Boton5EmojiForegroundProperty, value);
        }

        /// <summary>
        /// Same forwarding pattern as slot 1, for Boton2Requested.
        /// </summary>
        private void BtnBoton2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Boton2Requested?.Invoke(sender, e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same forwarding pattern as slot 1, for Boton3Requested.
        /// </summary>
        private void BtnBoton3_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Boton3Requested?.Invoke(sender, e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same forwarding pattern as slot 1, for Boton4Requested.
        /// </summary>
        private void BtnBoton4_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Boton4Requested?.Invoke(sender, e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same forwarding pattern as slot 1, for Boton5Requested.
        /// </summary>
        private void BtnBoton5_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Boton5Requested?.Invoke(sender, e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Routes the close button through EjecutarCerrarSeguro so event raising and window
        /// handling share one ordered path.
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            EjecutarCerrarSeguro(e);
        }

        /// <summary>
        /// Routes the minimize button through EjecutarMinimizarSeguro.
        /// </summary>
        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            EjecutarMinimizarSeguro(e);
        }

        /// <summary>
        /// Order is: mark handled, raise CloseRequested, then decide on the window. With
        /// CloseOnlyRaisesEvent false and AutoHandleWindowButtons true, the window closes. If
        /// CloseOnlyRaisesEvent is true, or both flags are false, only the event fires. A
        /// subscriber that throws skips the close, because both steps share one try.
        /// </summary>
        private void EjecutarCerrarSeguro(RoutedEventArgs e)
        {
            try
            {
                // Set before subscribers run, so they see Handled already true and the click stops
                // bubbling to the header's ancestors.
                e.Handled = true;
                CloseRequested?.Invoke(this, e);

                if (CloseOnlyRaisesEvent)
                    return;

                // Window.GetWindow returns null when the control is not inside a Window, and the
                // null-conditional call then does nothing.
                if (AutoHandleWindowButtons)
                    Window.GetWindow(this)?.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Mirrors the close path but has no event-only flag. With AutoHandleWindowButtons true,
        /// the window is minimized after MinimizeRequested fires. With it false, only the event
        /// fires.
        /// </summary>
        private void EjecutarMinimizarSeguro(RoutedEventArgs e)
        {
            try
            {
                e.Handled = true;
                MinimizeRequested?.Invoke(this, e);

                if (AutoHandleWindowButtons)
                {
                    // A null window, for example when the control is not hosted in a Window, skips
                    // the state change.
                    var win = Window.GetWindow(this);
                    if (win != null)
                        win.WindowState = WindowState.Minimized;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Guards run in a fixed order: drag disabled, a double click, a press from a header
        /// button, then no window or button not held. Any one of them returns without handling, so
        /// the event keeps routing.
        /// </summary>
        private void MainBorder_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (!AllowWindowDrag)
                    return;

                // The second press of a double click returns here unhandled. It never starts a
                // drag, and other listeners still receive it.
                if (e.ClickCount == 2)
                    return;

                // No arrastrar si vino de un botón del header.
                // Soporta Button estándar y tu botón custom EcoToolCardButton.
                if (VieneDeBotonHeader(e.OriginalSource as DependencyObject))
                    return;

                // Looked up per press rather than cached, so it follows the control if it is
                // re-hosted.
                var win = Window.GetWindow(this);
                // DragMove throws when the left button is not down, so the pressed state is
                // rechecked here.
                if (win != null && e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                    // Marked handled first so ancestors do not also react to this press. DragMove
                    // does not return until the mouse button is released.
                    e.Handled = true;
                    win.DragMove();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Walks from the element that received the press up the visual tree. It returns true at
        /// the first ancestor that is a ButtonBase, such as Button, ToggleButton or RepeatButton,
        /// or whose type full name equals the string below.
        /// </summary>
        private static bool VieneDeBotonHeader(DependencyObject origen)
        {
            while (origen != null)
            {
                if (origen is System.Windows.Controls.Primitives.ButtonBase)
                    return true;

                // Compares by full type name, so no assembly reference to that type is needed. The
                // match is exact, so a subclass with a different full name only counts if it also
                // derives from ButtonBase.
                if (origen.GetType().FullName == "EcoToolCardButtonLib.EcoToolCardButton")
                    return true;

                // GetParent returns null at the root of the visual tree, which ends the loop.
                origen = VisualTreeHelper.GetParent(origen);
            }

            // Also reached immediately when the original source is null, so such a press is still
            // allowed to drag.
            return false;
        }
    }
}
