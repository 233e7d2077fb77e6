using System.Windows;
using System.Windows.Controls;

namespace EcoToolCardButtonLib
{
    // Botón tipo tarjeta: Titulo arriba y Subtitulo debajo (p. ej. "✅ Aceptar" / "Enter").
    // Al derivar de Button ya tiene Click y foco de teclado.
    public class EcoToolCardButton : Button
    {
        /// <summary>
        /// Plain CLR properties wrap these TextBlocks, so Titulo and Subtitulo cannot be targets of
        /// a XAML Binding.
        /// </summary>
        private readonly TextBlock _titulo = new TextBlock { FontSize = 14, FontWeight = FontWeights.SemiBold };

        private readonly TextBlock _subtitulo = new TextBlock { FontSize = 11, Opacity = 0.7 };

        public EcoToolCardButton()
        {
            var panel = new StackPanel();
            panel.Children.Add(_titulo);
            panel.Children.Add(_subtitulo);

            // Assigning Content later replaces this panel, and Titulo and Subtitulo then no longer
            // appear.
            Content = panel;
            Padding = new Thickness(12, 6, 12, 6);
            MinWidth = 120;
            HorizontalContentAlignment = HorizontalAlignment.Left;
        }

        public string Titulo
        {
            get => _titulo.Text;
            set => _titulo.Text = value;
        }

        public string Subtitulo
        {
            get => _subtitulo.Text;
            set => _subtitulo.Text = value;
        }
    }
}
