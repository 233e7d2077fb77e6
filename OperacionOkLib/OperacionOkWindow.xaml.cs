/*
 * A WPF dialog that shows a success message and can run a once-per-second countdown that closes it
 * by accepting. It can also refuse the Accept button, Enter and Escape with a beep until that
 * countdown reaches zero. The parameterized constructor chains to the default one, which hooks
 * Loaded, so the title, message and countdown settings must be set before the window loads. On
 * Loaded, the header and message are filled in and the timer is started. Each accepting close goes
 * through BtnAceptar_Click, which sets FueAceptado. The print button writes the shown text to a
 * temp file and opens it through the shell.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace OperacionOkLib;

public partial class OperacionOkWindow : Window
{
    private DispatcherTimer? autoCerrarTimer;
    /// <summary>
    /// Seconds remaining. It stays 0 when no countdown runs, which the blocking checks treat as
    /// finished.
    /// </summary>
    private int contador = 0;

    // AutoCerrarSegundos: 3, 5, 10, 15... (0 = sin cuenta regresiva)
    public int AutoCerrarSegundos { get; set; } = 0;

    // Personalización
    public string TituloTexto { get; set; } = "Operación Exitosa";
    public string MensajeTexto { get; set; } = "La operación se realizó correctamente.";

    // ← bloquearHastaFin: el usuario NO puede cerrar antes de que termine la cuenta regresiva
    public bool BloquearCierreHastaFin { get; set; } = false;

    public bool FueAceptado { get; private set; } = false;

    public OperacionOkWindow()
    {
        InitializeComponent();
        Topmost = true; // ← siempre al frente encima de todo

        Loaded += (s, e) =>
        {
            Iniciar();
            // With AutoCerrarSegundos = 3, contador starts at 3, and ticks take it to 2, 1, 0. On
            // the third tick, about three seconds in, the timer stops and the dialog accepts.
            if (AutoCerrarSegundos > 0) IniciarAutoCierre();
        };
    }

    // Constructor paramétrico
    public OperacionOkWindow(
        string mensaje,
        string? titulo = null,
        int autoCerrarSegundos = 0,
        bool bloquearHastaFin = false) : this()
    {
        MensajeTexto = mensaje;
        if (!string.IsNullOrWhiteSpace(titulo)) TituloTexto = titulo;
        AutoCerrarSegundos = autoCerrarSegundos;
        BloquearCierreHastaFin = bloquearHastaFin;
    }

    private void Iniciar()
    {
        HeaderOk.Title = TituloTexto;
        MensajeText.Text = "\n💬 " + MensajeTexto;
    }
    
    private void IniciarAutoCierre()
    {
        contador = AutoCerrarSegundos;

        autoCerrarTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromSeconds(1)
        };

        autoCerrarTimer.Tick += (s, e) =>
        {
            contador--;

            if (contador <= 0)
            {
                autoCerrarTimer.Stop();
                // Passing null is harmless because the handler reads neither argument. Since
                // contador is now 0, the block check fails and the window closes.
                BtnAceptar_Click(null!, null!); // respeta BloquearCierreHastaFin
            }
        };

        autoCerrarTimer.Start();
    }

    /// <summary>
    /// Refuses only while a countdown with time left is running and blocking is on. Otherwise it
    /// marks the dialog accepted and closes it.
    /// </summary>
    private void BtnAceptar_Click(object sender, RoutedEventArgs e)
    {
        // Si bloquea hasta el fin Y aún no terminó la cuenta regresiva → no deja cerrar
        if (BloquearCierreHastaFin && contador > 0 && AutoCerrarSegundos > 0)
        {
            System.Media.SystemSounds.Beep.Play();
            return;
        }

        FueAceptado = true;
        Close();
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Interoperability", "CA1416:Validate platform compatibility", Justification = "<Pendiente>")]
    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
  
        // Bloquea ESC y Enter si está bloqueado hasta el fin
        if ((e.Key == Key.Enter || e.Key == Key.Escape) &&
            BloquearCierreHastaFin && contador > 0 && AutoCerrarSegundos > 0)
        {
            System.Media.SystemSounds.Beep.Play();
            return;
        }

        // Enter and Escape both accept rather than cancel, so FueAceptado is true after either
        // one.
        if (e.Key == Key.Enter || e.Key == Key.Escape)
            BtnAceptar_Click(null!, null!);
    }

    private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // DragMove throws when the left button is no longer pressed, and the empty catch ignores
        // that.
        try { DragMove(); } catch { }
    }

    // ==========================================================
    // ✨ BOTÓN "IMPRIMIR" dentro de la ventana ✨
    // ==========================================================
    private void BtnImprimir_Click(object sender, RoutedEventArgs e)
    {
      try {
               // Guarda el contenido en archivo temporal y lo abre con la aplicación predeterminada
               string rutaTemp = Path.Combine(Path.GetTempPath(), "operacionok_impresion.txt");
               // This writes the displayed text, including the newline and emoji prefix from
               // Iniciar. Because the file name is fixed, each print overwrites the last one.
               File.WriteAllText(rutaTemp, MensajeText.Text, Encoding.UTF8);
               // The shell opens the .txt with its associated program, and any failure is silently
               // swallowed.
               System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(rutaTemp)
               {
                   UseShellExecute = true
               });
              } catch { }
    }
    
    /// <summary>
    /// This is a hover highlight; MouseLeave sets the colour back to white.
    /// </summary>
    private void BtnImprimir_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
    {
        if (sender is System.Windows.Controls.Button btn)
            btn.Foreground = System.Windows.Media.Brushes.LimeGreen;
    }

    private void BtnImprimir_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
        if (sender is System.Windows.Controls.Button btn)
            btn.Foreground = System.Windows.Media.Brushes.White;
    }
}
