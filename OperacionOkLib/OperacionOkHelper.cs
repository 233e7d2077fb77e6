using System.Windows;

namespace OperacionOkLib;

public static class OperacionOkHelper
{
    // autoCerrarSegundos: segundos de la cuenta regresiva antes del cierre automático
    // bloquearHastaFin: si true, NO permite cerrar hasta que termine la cuenta regresiva
    public static bool Mostrar(
        Window owner,
        string mensaje,
        string? titulo = null,
        int autoCerrarSegundos = 0,
        bool bloquearHastaFin = false)
    {
        // ShowDialog blocks until the window closes. The result is true only when the close went
        // through the accept path; Alt+F4 gives false.
        var window = new OperacionOkWindow(mensaje, titulo, autoCerrarSegundos, bloquearHastaFin)
        {
            Owner = owner 
        };
        window.ShowDialog();
        return window.FueAceptado;
    }
}
