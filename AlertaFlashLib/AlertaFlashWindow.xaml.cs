/*
 * Builds the alert from its texts, optionally beeps, and shows it without blocking the caller. The
 * window positions itself once loaded and starts its countdown only then, so the duration counts
 * from when it first appears. On Tick the timer stops and closes the window.
 */
using System;
using System.Media;
using System.Windows;
using System.Windows.Threading;

namespace AlertaFlashLib
{
    // Alerta flash: ventana sin bordes, centrada arriba de su dueño (o del área de trabajo),
    // no modal, que se cierra sola tras durationMs.
    public partial class AlertaFlashWindow : Window
    {
        private readonly DispatcherTimer _timer;

        public AlertaFlashWindow(string titulo, string detalle, string emoji, int durationMs)
        {
            InitializeComponent();

            TxtEmoji.Text = emoji;
            TxtTitulo.Text = titulo;
            TxtDetalle.Text = detalle;
            // A null or whitespace detail is collapsed, so the layout reserves no space for it.
            TxtDetalle.Visibility = string.IsNullOrWhiteSpace(detalle) ? Visibility.Collapsed : Visibility.Visible;

            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(durationMs) };
            _timer.Tick += (s, e) =>
            {
                _timer.Stop();
                Close();
            };

            // Positioning waits for Loaded because ActualWidth is still 0 before the first layout
            // pass.
            Loaded += (s, e) =>
            {
                ColocarArribaCentrado();
                _timer.Start();
            };
            // Stopping on Closed keeps Tick from firing after the window is closed some other way.
            Closed += (s, e) => _timer.Stop();
        }

        public static void Mostrar(Window? owner, string titulo, int durationMs, bool beep, string detalle, string emoji)
        {
            var alerta = new AlertaFlashWindow(titulo, detalle, emoji, durationMs);

            if (owner != null)
                alerta.Owner = owner;

            if (beep)
                SystemSounds.Beep.Play();

            alerta.Show();
        }

        private void ColocarArribaCentrado()
        {
            Rect area = Owner != null
                ? new Rect(Owner.Left, Owner.Top, Owner.ActualWidth, Owner.ActualHeight)
                : SystemParameters.WorkArea;

            // For example, an 800-wide area and a 300-wide window give Left = area.Left + 250.
            Left = area.Left + (area.Width - ActualWidth) / 2;
            Top = area.Top + 12;
        }
    }
}
