/*
 * A WPF confirmation dialog shows a title, a message and two buttons, then records true, false or
 * null in Resultado once it closes. Settings come from the properties or the second constructor,
 * and the Loaded handler copies them onto the controls. If AutoCerrarSegundos is positive, a
 * one-second timer counts down on the label of one button and then clicks that button itself.
 * Buttons, Enter, Escape and the timer all close the window through the same two click handlers.
 * Those handlers ask PuedeCerrarPorUsuario first, so the optional lock applies to every path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace ConfirmacionMsgLib
{
    public partial class ConfirmacionMsgWindow : Window
    {
        /// <summary>
        /// Only the two click handlers set this, so it stays null if the window closes any other
        /// way.
        /// </summary>
        public bool? Resultado { get; private set; }

        #region : Propiedades configurables :

        /// <summary>
        /// Zero or less turns the countdown off. The value is read once, when the window loads.
        /// </summary>
        public int AutoCerrarSegundos { get; set; } = 0;

        /// <summary>
        /// This only has an effect when AutoCerrarSegundos is positive. Then both buttons and both
        /// keys are refused until the count reaches zero.
        /// </summary>
        public bool BloquearCierreHastaFin { get; set; } = false;

        public string TituloTexto { get; set; } = "Confirme la operación";

        public string MensajeTexto { get; set; } = "¿Desea continuar con la operación?";

        public string TextoBotonPrimario { get; set; } = "✅ Aceptar";

        public string TextoBotonSecundario { get; set; } = "❌ Cancelar";

        /// <summary>
        /// Picks which button the countdown clicks when it ends. That button also shows the
        /// remaining seconds.
        /// </summary>
        public bool AutoCierreUsaBotonPrimario { get; set; } = true;

        /// <summary>
        /// Decides the initial focus, the "Enter" hint, and what Enter does when neither button has
        /// focus.
        /// </summary>
        public bool BotonPrimarioPorDefecto { get; set; } = true;

        #endregion : Propiedades configurables :

        #region : Campos privados :

        /// <summary>
        /// Exists only while a countdown is running. OnClosed sets it back to null.
        /// </summary>
        private DispatcherTimer? autoCerrarTimer;

        /// <summary>
        /// Seconds left in the countdown. PuedeCerrarPorUsuario reads it to enforce the lock.
        /// </summary>
        private int contador;

        /// <summary>
        /// These labels are saved without the count, so the "(n)" suffix can be rebuilt on each
        /// tick without piling up.
        /// </summary>
        private string? _textoPrimarioOriginal;

        private string? _textoSecundarioOriginal;

        #endregion : Campos privados :

        /// <summary>
        /// The controls are filled in on Loaded, not here, so properties set after construction but
        /// before showing still take effect.
        /// </summary>
        public ConfirmacionMsgWindow()
        {
            InitializeComponent();

            // Siempre por delante
            Topmost = true;

            Loaded += ConfirmacionMsgWindow_Loaded;
        }

        /// <summary>
        /// This chains to the default constructor and then overrides the defaults.
        /// </summary>
        public ConfirmacionMsgWindow(
            string mensaje,
            string? titulo = null,
            string? textoBotonPrimario = null,
            string? textoBotonSecundario = null,
            int autoCerrarSegundos = 0,
            bool bloquearHastaFin = false,
            bool autoCierreUsaBotonPrimario = true,
            bool botonPrimarioPorDefecto = true
        )
            : this()
        {
            MensajeTexto = mensaje;

            // A null, empty or whitespace argument keeps the default text instead of blanking the
            // control.
            if (!string.IsNullOrWhiteSpace(titulo))
                TituloTexto = titulo!;
            if (!string.IsNullOrWhiteSpace(textoBotonPrimario))
                TextoBotonPrimario = textoBotonPrimario!;
            if (!string.IsNullOrWhiteSpace(textoBotonSecundario))
                TextoBotonSecundario = textoBotonSecundario!;

            AutoCerrarSegundos = autoCerrarSegundos;
            BloquearCierreHastaFin = bloquearHastaFin;
            AutoCierreUsaBotonPrimario = autoCierreUsaBotonPrimario;
            BotonPrimarioPorDefecto = botonPrimarioPorDefecto;
        }

        #region : Eventos de ciclo de vida :

        private void ConfirmacionMsgWindow_Loaded(object sender, RoutedEventArgs e)
        {
            IniciarUi();

            if (AutoCerrarSegundos > 0)
                IniciarAutoCierre();
        }

        /// <summary>
        /// The controls read the configurable properties here. The original labels must be saved
        /// before the countdown starts adding suffixes.
        /// </summary>
        private void IniciarUi()
        {
            // Configura textos base
            HeaderConfirmacion.Title = TituloTexto;
            MensajeText.Text = MensajeTexto;

            BtnPrimario.Titulo = TextoBotonPrimario;
            BtnPrimario.Subtitulo = BotonPrimarioPorDefecto ? "Enter" : string.Empty;

            BtnSecundario.Titulo = TextoBotonSecundario;
            BtnSecundario.Subtitulo = "Esc";

            _textoPrimarioOriginal = TextoBotonPrimario;
            _textoSecundarioOriginal = TextoBotonSecundario;

            // Foco inicial
            Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    if (BotonPrimarioPorDefecto)
                    {
                        BtnPrimario.Focus();
                        Keyboard.Focus(BtnPrimario);
                    }
                    else
                    {
                        BtnSecundario.Focus();
                        Keyboard.Focus(BtnSecundario);
                    }
                }),
                DispatcherPriority.Input
            );
        }

        private void IniciarAutoCierre()
        {
            // For example, with 3 the label shows "(3)" right away, then 2, 1 and 0 on the next
            // ticks. The third tick triggers the button, about three seconds after load.
            contador = AutoCerrarSegundos;

            autoCerrarTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(1)
            };

            // This call makes the starting number appear before the first tick, one second later.
            ActualizarTextoBotonConConteo();

            autoCerrarTimer.Tick += AutoCerrarTimer_Tick;
            autoCerrarTimer.Start();
        }

        private void AutoCerrarTimer_Tick(object? sender, EventArgs e)
        {
            contador--;
            ActualizarTextoBotonConConteo();

            // At zero the timer stops before the click. That way a refused or slow close cannot
            // fire the action again.
            if (contador <= 0)
            {
                if (autoCerrarTimer != null)
                    autoCerrarTimer.Stop();

                // Passing null arguments is fine because the handlers do not use them. By now
                // contador is zero, so the lock lets the close through.
                if (AutoCierreUsaBotonPrimario)
                    BtnPrimario_Click(null, null);
                else
                    BtnSecundario_Click(null, null);
            }
        }

        private void ActualizarTextoBotonConConteo()
        {
            // With no countdown, or a negative count, the normal labels and key hints are
            // restored.
            if (AutoCerrarSegundos <= 0 || contador < 0)
            {
                if (_textoPrimarioOriginal != null)
                    BtnPrimario.Titulo = _textoPrimarioOriginal;

                if (_textoSecundarioOriginal != null)
                    BtnSecundario.Titulo = _textoSecundarioOriginal;

                BtnPrimario.Subtitulo = BotonPrimarioPorDefecto ? "Enter" : string.Empty;
                BtnSecundario.Subtitulo = "Esc";

                return;
            }

            // Only the auto button gets the count and the "Auto" hint. The other button is reset
            // to its normal text.
            if (AutoCierreUsaBotonPrimario)
            {
                BtnPrimario.Titulo = $"{_textoPrimarioOriginal} ({contador})";
                BtnPrimario.Subtitulo = "Auto";

                if (_textoSecundarioOriginal != null)
                    BtnSecundario.Titulo = _textoSecundarioOriginal;

                BtnSecundario.Subtitulo = "Esc";
            }
            else
            {
                if (_textoPrimarioOriginal != null)
                    BtnPrimario.Titulo = _textoPrimarioOriginal;

                BtnPrimario.Subtitulo = BotonPrimarioPorDefecto ? "Enter" : string.Empty;

                BtnSecundario.Titulo = $"{_textoSecundarioOriginal} ({contador})";
                BtnSecundario.Subtitulo = "Auto";
            }
        }

        #endregion : Eventos de ciclo de vida :

        #region : Lógica de cierre y selección :

        /// <summary>
        /// This returns false only when the lock is on, a countdown exists, and seconds still
        /// remain.
        /// </summary>
        private bool PuedeCerrarPorUsuario()
        {
            // Si no se pidió bloquear, se puede cerrar.
            if (!BloquearCierreHastaFin)
                return true;

            // Si no hay auto cierre, no hay conteo que esperar.
            if (AutoCerrarSegundos <= 0)
                return true;

            // Mientras haya conteo, no dejamos cerrar manual.
            if (contador > 0)
            {
                // A system beep tells the user the close was refused. The window stays open and
                // Resultado does not change.
                System.Media.SystemSounds.Beep.Play();
                return false;
            }

            return true;
        }

        private void BtnPrimario_Click(object? sender, RoutedEventArgs? e)
        {
            if (!PuedeCerrarPorUsuario())
                return;

            Resultado = true;
            Close();
        }

        private void BtnSecundario_Click(object? sender, RoutedEventArgs? e)
        {
            if (!PuedeCerrarPorUsuario())
                return;

            Resultado = false;
            Close();
        }

        /// <summary>
        /// Left and Right do the same thing: with two buttons, each one simply moves focus to the
        /// other button.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Flechas alternan foco entre botones.
            if (e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = true;

                if (BtnPrimario.IsKeyboardFocusWithin)
                {
                    BtnSecundario.Focus();
                    Keyboard.Focus(BtnSecundario);
                }
                else
                {
                    BtnPrimario.Focus();
                    Keyboard.Focus(BtnPrimario);
                }

                return;
            }

            // ENTER: acepta. Si el foco está sobre "Cancelar", dispara el secundario.
            if (e.Key == Key.Enter)
            {
                e.Handled = true;

                // Enter follows the button that has focus, so Enter on the secondary button
                // cancels.
                if (BtnPrimario.IsKeyboardFocusWithin)
                {
                    BtnPrimario_Click(null, null);
                }
                else if (BtnSecundario.IsKeyboardFocusWithin)
                {
                    BtnSecundario_Click(null, null);
                }
                else
                {
                    // When neither button has focus, Enter falls back to the default button.
                    if (BotonPrimarioPorDefecto)
                        BtnPrimario_Click(null, null);
                    else
                        BtnSecundario_Click(null, null);
                }

                return;
            }

            // ESC: cancelar.
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                // Escape always goes to the secondary button and is subject to the same lock.
                BtnSecundario_Click(null, null);
                return;
            }
        }

        #endregion : Lógica de cierre y selección :

        #region : Icónica y auxiliar :

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // WPF's DragMove throws InvalidOperationException when the left mouse button is no
                // longer pressed. That exception is swallowed here.
                DragMove();
            }
            catch
            {
                // Ignora errores de DragMove
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            if (autoCerrarTimer != null)
            {
                autoCerrarTimer.Stop();
                // The handler is removed after stopping, so a tick queued earlier cannot fire on a
                // closed window.
                autoCerrarTimer.Tick -= AutoCerrarTimer_Tick;
                autoCerrarTimer = null;
            }

            base.OnClosed(e);
        }

        private void BtnImprimir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The file name is fixed, so each use overwrites the previous message. The text is
                // read from the control, not from MensajeTexto.
                string tempFile = Path.Combine(Path.GetTempPath(), "confirmacion_impresion.txt");
                File.WriteAllText(tempFile, MensajeText.Text, Encoding.UTF8);

                // UseShellExecute hands the .txt file to whatever program the system associates
                // with it.
                var psi = new ProcessStartInfo(tempFile)
                {
                    UseShellExecute = true
                };

                Process.Start(psi);
            }
            catch
            {
                // Silencioso para no interrumpir la confirmación principal
            }
        }

        private void BtnImprimir_MouseEnter(object sender, MouseEventArgs e)
        {
            // Mouse enter and mouse leave switch between two fixed colors. Each call builds a new
            // brush.
            if (sender is System.Windows.Controls.Button btn)
                btn.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF2E7D5A"));
        }

        private void BtnImprimir_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is System.Windows.Controls.Button btn)
                btn.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF365448"));
        }

        #endregion : Icónica y auxiliar :
    }
}
