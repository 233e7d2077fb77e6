using ConfirmacionMsgLib;
using AlertaFlashLib; // ✅ Flash centrado arriba
using OperacionOkLib;

using System;
using System.Collections.Generic;                       // ✅ Para HashSet<int>
using System.Diagnostics;
using System.IO;
using System.Linq;                                      // ✅ Para LINQ
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;                               // ✅ AddressFamily
using System.Runtime.InteropServices;                   // ✅ DllImport/StructLayout
using System.Security.Principal;
using System.Threading.Tasks;                           // ✅ Tasks
using System.Windows;
using System.Windows.Controls;



namespace ZalbeZo
{
    public partial class MainWindow : Window
    {
        private bool _descargando = false;

        private const string UrlServidor = @"https://203.0.113.10/descargas/CDDraroTra%20NV.exe";
        private const string UrlTerminal = @"https://203.0.113.10/descargas/CDDraroTra%20NV%20terminal.exe";
        private const string UrlCfdi = @"https://203.0.113.10/descargas/CDDraroTraNV-cfdi.exe";
        private const int PUERTO_SERVIDOR_DRAROTRA = 5005;

        private const int KILL_TRIES = 3;     // ✅ Intentos de matar proceso
        private const int KILL_WAIT_MS = 1200; // ✅ Espera entre intentos

        // -----------------------------------------
        // ✅ ELEVAR PERMISOS
        // -----------------------------------------
        public MainWindow()
        {
            InitializeComponent();

            try
            {
                // If not elevated, the app relaunches itself with the "runas" verb and shuts this
                // instance down. If the UAC prompt is declined or the path is empty, Process.Start
                // throws, the catch swallows it, and this instance keeps running without
                // elevation.
                if (!IsRunningAsAdmin())
                {
                    var psi = new ProcessStartInfo
                    {
                        FileName = Environment.ProcessPath
                                   ?? Process.GetCurrentProcess().MainModule?.FileName
                                   ?? "",
                        UseShellExecute = true,
                        Verb = "runas"
                    };

                    Process.Start(psi);
                    // Shutdown runs only after Process.Start returned, so the elevated copy is
                    // already launching when this one exits.
                    Application.Current.Shutdown();
                }
            }
            catch
            {
            }
        }

        private static bool IsRunningAsAdmin()
        {
            try
            {
                using WindowsIdentity identity = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new(identity);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch
            {
                // Any failure counts as not elevated, which makes the constructor try to relaunch.
                return false;
            }
        }



        // =====================================
        // ✅ CERRAR PROCESOS ANTES DE DESCARGAR/INSTALAR
        // =====================================
        private void CerrarProcesosDraroTra()
        {
            try
            {
                // Process killing and port freeing run in parallel and both are waited for. The
                // caller wraps this in Task.Run, so the UI thread is never the one blocked here.
                Task tProcesos = Task.Run(() => KillImagesAll());
                Task tPuerto = Task.Run(() => FreePortAggressive(PUERTO_SERVIDOR_DRAROTRA));
                Task.WaitAll(tProcesos, tPuerto);
            }
            catch
            {
            }
        }

        private static void KillImagesAll()
        {
            try
            {
                // Every image name gets its own thread-pool task, and the call returns only when
                // all of them finish. The slowest image decides the total time.
                Task.WaitAll(PROCESOS_DRAROTRA.Select(img =>
                    Task.Run(() => TryKillByImage(img))).ToArray());
            }
            catch
            {
            }
        }

        private static void TryKillByImage(string imageName)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(imageName)) return;

                string img = imageName.Trim();
                // Names are normalized to end in ".exe" for taskkill /IM. GetProcessesByName needs
                // the bare name, hence the separate processName.
                if (!img.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                    img += ".exe";

                string processName = Path.GetFileNameWithoutExtension(img);

                try
                {
                    var procs = Process.GetProcessesByName(processName);
                    foreach (var p in procs)
                    {
                        try { p.Kill(entireProcessTree: true); } catch { }
                    }
                }
                catch { }

                // The kill runs in three passes: Process.Kill on each match, then taskkill /IM for
                // the whole image, then a 400 ms pause. Finally, per-PID taskkill covers any
                // instance that survived or appeared in between.
                ForceKillImageWithTaskkill(img);
                System.Threading.Thread.Sleep(400);

                try
                {
                    var procs2 = Process.GetProcessesByName(processName);
                    foreach (var p in procs2)
                    {
                        try { ForceKillWithTaskkillSafe(p.Id); } catch { }
                    }
                }
                catch { }
            }
            catch
            {
            }
        }

        private static void ForceKillImageWithTaskkill(string imageExe)
        {
            try
            {
                using var p = Process.Start(new ProcessStartInfo
                {
                    FileName = "taskkill.exe",
                    Arguments = $"/IM \"{imageExe}\" /F /T",
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                });

                // Each taskkill is waited on for at most 7 s. After that the call returns even if
                // taskkill is still running.
                p?.WaitForExit(7000);
            }
            catch
            {
            }
        }

        private static void ForceKillWithTaskkillSafe(int pid)
        {
            try
            {
                // PIDs 0 and 4 belong to the idle process and the kernel. taskkill is never aimed
                // at them, so a port held by PID 4 cannot be freed here.
                if (pid == 0 || pid == 4) return;

                using var p = Process.Start(new ProcessStartInfo
                {
                    FileName = "taskkill.exe",
                    Arguments = $"/PID {pid} /F /T",
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                });

                p?.WaitForExit(7000);
            }
            catch
            {
            }
        }

        private static void TryKillPidTree(int pid)
        {
            try
            {
                if (pid == 0 || pid == 4) return;

                using var proc = Process.GetProcessById(pid);

                try
                {
                    proc.Kill(entireProcessTree: true);
                    if (!proc.WaitForExit(4000))
                        ForceKillWithTaskkillSafe(pid);
                }
                catch
                {
                    ForceKillWithTaskkillSafe(pid);
                }
            }
            catch
            {
                try { ForceKillWithTaskkillSafe(pid); } catch { }
            }
        }

        // -----------------------------------------
        // ✅ LIBERA PUERTO 5005 (AGRESIVO, NO USA netstat)
        // -----------------------------------------
        private static void FreePortAggressive(int port)
        {
            try
            {
                // Up to KILL_TRIES rounds run, each rebuilding the listener set from scratch. The
                // loop returns early as soon as nothing listens, so the worst case adds about 3 ×
                // 1200 ms of sleep plus kill time.
                for (int intento = 1; intento <= KILL_TRIES; intento++)
                {
                    var pids = GetListeningPids(port).ToList();
                    if (pids.Count == 0) return;

                    Task.WaitAll(pids.Select(pid => Task.Run(() => TryKillPidTree(pid))).ToArray());

                    foreach (var pid in pids)
                    {
                        try
                        {
                            // A PID that already died makes GetProcessById throw, which is
                            // ignored. One still alive triggers taskkill by its image name, which
                            // ends every process with that name, not just the listener.
                            string name = Process.GetProcessById(pid).ProcessName;
                            if (!string.IsNullOrWhiteSpace(name))
                                ForceKillImageWithTaskkill(name + ".exe");
                        }
                        catch { }
                    }

                    System.Threading.Thread.Sleep(KILL_WAIT_MS);
                }

                // After the rounds, any remaining listener is hit once more by PID, and the whole
                // known image list by name, whether or not the rounds succeeded.
                var quedan = GetListeningPids(port).ToList();
                foreach (var pid in quedan)
                    ForceKillWithTaskkillSafe(pid);

                // Every list entry already ends with ".exe", so each is passed unchanged.
                foreach (var img in PROCESOS_DRAROTRA)
                    ForceKillImageWithTaskkill(img.EndsWith(".exe") ? img : img + ".exe");
            }
            catch
            {
            }
        }

        // -----------------------------------------
        // ✅ PIDs escuchando en puerto (IPv4/IPv6)
        // -----------------------------------------
        private static HashSet<int> GetListeningPids(int port)
        {
            var set = new HashSet<int>();

            try
            {
                foreach (var pid in GetListeningPidsCore(port, AddressFamily.InterNetwork))
                    set.Add(pid);

                foreach (var pid in GetListeningPidsCore(port, AddressFamily.InterNetworkV6))
                    set.Add(pid);
            }
            catch
            {
            }

            return set;
        }

        private static IEnumerable<int> GetListeningPidsCore(int port, AddressFamily af)
        {
            int ipVersion = af == AddressFamily.InterNetworkV6 ? AF_INET6 : AF_INET;
            int tableSize = 0;

            uint r = GetExtendedTcpTable(
                IntPtr.Zero,
                ref tableSize,
                true,
                ipVersion,
                TCP_TABLE_CLASS.TCP_TABLE_OWNER_PID_ALL,
                0
            );

            // A first call with a null buffer is only a size probe. It normally returns 122, the
            // Win32 "insufficient buffer" code, and writes the needed byte count into tableSize.
            // Any other non-zero result means no table can be read, so this family yields no PIDs.
            if (r != 0 && r != 122)
                yield break;

            IntPtr pTable = IntPtr.Zero;
            // Because this is an iterator, the finally runs only when enumeration finishes or the
            // enumerator is disposed. Callers use ToList or foreach, so the unmanaged buffer is
            // always released.
            try
            {
                pTable = Marshal.AllocHGlobal(tableSize);

                r = GetExtendedTcpTable(
                    pTable,
                    ref tableSize,
                    true,
                    ipVersion,
                    TCP_TABLE_CLASS.TCP_TABLE_OWNER_PID_ALL,
                    0
                );

                // The connection table can grow between the probe and this call. In that case the
                // call fails and this family yields nothing for this round, with no retry.
                if (r != 0)
                    yield break;

                // The native table is a 4-byte row count followed by rows packed back to back. The
                // walk below therefore starts 4 bytes in and steps by the managed struct size.
                int rows = Marshal.ReadInt32(pTable);
                IntPtr rowPtr = IntPtr.Add(pTable, 4);

                if (ipVersion == AF_INET)
                {
                    int rowSize = Marshal.SizeOf<MIB_TCPROW_OWNER_PID>();
                    for (int i = 0; i < rows; i++)
                    {
                        var row = Marshal.PtrToStructure<MIB_TCPROW_OWNER_PID>(rowPtr);

                        // dwLocalPort carries the port in network byte order in its low 16 bits,
                        // so it is truncated to ushort and swapped. For 5005 (0x138D), the field
                        // reads 0x8D13 (36115) on a little-endian host, and Ntohs turns it back
                        // into 5005.
                        int localPort = Ntohs((ushort)row.dwLocalPort);
                        if (localPort == port && row.dwState == (uint)MIB_TCP_STATE.MIB_TCP_STATE_LISTEN)
                            yield return (int)row.dwOwningPid;

                        rowPtr = IntPtr.Add(rowPtr, rowSize);
                    }
                }
                else
                {
                    int rowSize = Marshal.SizeOf<MIB_TCP6ROW_OWNER_PID>();
                    for (int i = 0; i < rows; i++)
                    {
                        var row = Marshal.PtrToStructure<MIB_TCP6ROW_OWNER_PID>(rowPtr);

                        int localPort = Ntohs((ushort)row.dwLocalPort);
                        if (localPort == port && row.State == (uint)MIB_TCP_STATE.MIB_TCP_STATE_LISTEN)
                            yield return (int)row.dwOwningPid;

                        rowPtr = IntPtr.Add(rowPtr, rowSize);
                    }
                }
            }
            finally
            {
                if (pTable != IntPtr.Zero)
                    Marshal.FreeHGlobal(pTable);
            }
        }

        private static int Ntohs(ushort net)
        {
            // The cast through short exists only because NetworkToHostOrder has no ushort
            // overload. The cast back to ushort keeps ports above 32767 from becoming negative.
            return (ushort)IPAddress.NetworkToHostOrder((short)net);
        }

        // -----------------------------------------
        // DESCARGAS
        // -----------------------------------------
        private async void BtnServidor_Click(object sender, RoutedEventArgs e)
        {
            await DescargarAsync(UrlServidor, "Servidor");
        }

        private async void BtnTerminal_Click(object sender, RoutedEventArgs e)
        {
            await DescargarAsync(UrlTerminal, "Terminal");
        }

        private async void BtnCfdi_Click(object sender, RoutedEventArgs e)
        {
            await DescargarAsync(UrlCfdi, "CFDI Facturación");
        }

        private async Task DescargarAsync(string url, string tipo)
        {
            // The flag is read and written only on the UI thread, because the click handlers
            // resume there after each await. The disabled buttons make a second entry unlikely,
            // and this check catches it anyway.
            if (_descargando)
            {
                MostrarAlerta("Descarga en proceso", "Espera a que termine la descarga actual.", "⏳", 1800, false);
                return;
            }

            string localPath = "";

            try
            {
                _descargando = true;
                BloquearBotones(true);

                BarraArchivo.Value = 0;
                TxtPorcentaje.Text = "0%";
                TxtEstado.Text = "Cerrando procesos DraroTra antes de descargar...";

                // Closing processes can take several seconds of blocking waits, so it runs off the
                // UI thread. The UI updates that follow run after the await returns to the UI
                // thread.
                await Task.Run(() => CerrarProcesosDraroTra());
                await Task.Delay(700);

                string downloads = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                    "Downloads");

                Directory.CreateDirectory(downloads);

                // The name comes from the last URL segment with escapes removed. For example,
                // "CDDraroTra%20NV.exe" is saved as "CDDraroTra NV.exe" in the user's Downloads
                // folder.
                string fileName = Uri.UnescapeDataString(Path.GetFileName(new Uri(url).LocalPath));
                localPath = Path.Combine(downloads, fileName);

                TxtEstado.Text = "Verificando " + tipo + ": " + fileName;
                TxtRuta.Text = "Destino: " + localPath;

                if (File.Exists(localPath))
                {
                    bool sobrescribir = MsgBoxSi(
                        "El archivo ya existe:\n\n" +
                        fileName +
                        "\n\n¿Deseas sobrescribirlo?",
                        "Archivo existente",
                        "✔ Sobrescribir",
                        "✖ Cancelar"
                    );

                    // Returning here still runs the finally, so the flag is cleared and the
                    // buttons are re-enabled.
                    if (!sobrescribir)
                    {
                        TxtEstado.Text = "Descarga cancelada.";
                        MostrarAlerta("Descarga cancelada", "No se reemplazó el archivo existente.", "ℹ️", 1800, false);
                        return;
                    }
                }

                TxtEstado.Text = "Descargando " + tipo + "...";

                using var client = new HttpClient()
                {
                    Timeout = TimeSpan.FromMinutes(30)
                };

                // ResponseHeadersRead lets the body stream to disk in chunks, so progress can be
                // shown without holding the whole installer in memory.
                using var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                response.EnsureSuccessStatusCode();

                // This is null when the server sends no Content-Length, and then only the status
                // text changes, with no percentage.
                long? totalBytes = response.Content.Headers.ContentLength;

                await using (var stream = await response.Content.ReadAsStreamAsync())
                await using (var fs = new FileStream(
                    localPath,
                    FileMode.Create,
                    FileAccess.Write,
                    FileShare.Read,
                    81920,
                    useAsync: true
                ))
                {
                    byte[] buffer = new byte[81920];
                    long totalLeido = 0;
                    int leido;

                    while ((leido = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await fs.WriteAsync(buffer, 0, leido);
                        totalLeido += leido;

                        if (totalBytes.HasValue && totalBytes.Value > 0)
                        {
                            // Integer percentage, for example 40,960,000 of 81,920,000 bytes gives
                            // 50. It is capped at 100 in case the body is longer than the declared
                            // length.
                            int porcentaje = (int)((totalLeido * 100) / totalBytes.Value);
                            if (porcentaje > 100) porcentaje = 100;

                            BarraArchivo.Value = porcentaje;
                            TxtPorcentaje.Text = porcentaje + "%";
                            TxtEstado.Text = "Descargando " + tipo + "... " + porcentaje + "%";
                        }
                        else
                        {
                            TxtEstado.Text = "Descargando " + tipo + "...";
                        }
                    }

                    await fs.FlushAsync();
                }

                BarraArchivo.Value = 100;
                TxtPorcentaje.Text = "100%";
                TxtEstado.Text = "✅ Descarga completada.";

                if (ChkEjecutarAlFinal.IsChecked == true)
                {
                    await Task.Delay(700);

                    TxtEstado.Text = "Cerrando procesos DraroTra antes de ejecutar instalador...";
                    // Processes are closed twice with pauses before the installer starts, so
                    // instances that started between the passes are also ended.
                    await Task.Run(() => CerrarProcesosDraroTra());
                    await Task.Delay(1500);

                    await Task.Run(() => CerrarProcesosDraroTra());
                    await Task.Delay(700);

                    bool ejecutado = EjecutarArchivoSeguro(localPath);

                    if (ejecutado)
                    {
                        TxtEstado.Text = "✅ Instalador ejecutado. Cerrando descargador...";
                        await Task.Delay(900);
                        // The return skips the rest of the method, but the finally still runs
                        // before the app exits.
                        Application.Current.Shutdown();
                        return;
                    }
                    else
                    {
                        TxtEstado.Text = "Descarga completada. Ejecuta el archivo manualmente.";
                    }
                }
            }
            catch (Exception ex)
            {
                TxtEstado.Text = "❌ Error en la descarga.";

                MostrarAlerta(
                    "Error al descargar",
                    ex.Message,
                    "❌",
                    3500,
                    true
                );
            }
            finally
            {
                _descargando = false;
                BloquearBotones(false);
            }
        }

        private bool EjecutarArchivoSeguro(string archivo)
        {
            try
            {
                // Re-checks the file because the path is only known to exist if the download above
                // completed.
                if (string.IsNullOrWhiteSpace(archivo) || !File.Exists(archivo))
                {
                    MostrarAlerta("Archivo no encontrado", "No se encontró el instalador descargado.", "⚠️", 3000, true);
                    return false;
                }

                // UseShellExecute lets Windows start the installer through the shell, so it can
                // raise its own elevation prompt. The working directory is set to the Downloads
                // folder that holds it.
                var psi = new ProcessStartInfo
                {
                    FileName = archivo,
                    UseShellExecute = true,
                    WorkingDirectory = Path.GetDirectoryName(archivo) ?? ""
                };

                Process.Start(psi);
                return true;
            }
            catch (Exception ex)
            {
                MostrarAlerta("No se pudo ejecutar", ex.Message, "⚠️", 3500, true);
                return false;
            }
        }

        // ✅ ECO TitleBar Close
        private void HeaderBar_CloseRequested(object sender, RoutedEventArgs e)
        {
            try
            {
                // The window closes only when no download is running or the user confirms. A
                // failure while asking still closes it.
                if (_descargando)
                {
                    bool salir = MsgBoxSi(
                        "Hay una descarga en proceso.\n\n¿Deseas cerrar de todas formas?",
                        "Descarga activa",
                        "✔ Cerrar",
                        "✖ Continuar"
                    );

                    if (!salir)
                        return;
                }

                this.Close();
            }
            catch
            {
                this.Close();
            }
        }

        private void BloquearBotones(bool bloquear)
        {
            // Each control is set in its own try, so one failure does not leave the others in the
            // wrong state.
            try { BtnServidor.IsEnabled = !bloquear; } catch { }
            try { BtnTerminal.IsEnabled = !bloquear; } catch { }
            try { BtnCfdi.IsEnabled = !bloquear; } catch { }
            try { ChkEjecutarAlFinal.IsEnabled = !bloquear; } catch { }
        }

        private bool MsgBoxSi(
            string mensaje,
            string titulo = "Confirmar",
            string textoSi = "✔ Sí",
            string textoNo = "✖ No")
        {
            try
            {
                var msg = new ConfirmacionMsgWindow(
                    mensaje: mensaje,
                    titulo: titulo,
                    textoBotonPrimario: textoSi,
                    textoBotonSecundario: textoNo
                )
                {
                    Owner = this
                };

                msg.ShowDialog();
                // Only an explicit true counts as yes. Closing the dialog without choosing returns
                // false.
                return msg.Resultado == true;
            }
            catch
            {
                return false; // ✅ si hay problema, NO ejecuta
            }
        }

        // ✅ AlertaFlash desde la DLL (centrado arriba)
        private void MostrarAlerta(string titulo, string detalle, string emoji, int duracionMs = 2500, bool beep = false)
        {
            try
            {
                // Any failure to show the alert is ignored, so alerts never interrupt the download
                // flow.
                AlertaFlashLib.AlertaFlashWindow.Mostrar(
                    owner: Window.GetWindow(this),
                    titulo: titulo,
                    durationMs: duracionMs,
                    beep: beep,
                    detalle: detalle,
                    emoji: emoji
                );
            }
            catch
            {
            }
        }

        // ✅ Operación OK (Flash gigante centrado)
        internal static bool MostrarOperacionOk(Window owner, string mensaje, string? titulo = null, int autoCerrarSegundos = 0, bool bloquearHastaFin = false)
        {
            try
            {
                // A failure inside the helper is reported as false, the same as a non-confirmed
                // result.
                return OperacionOkLib.OperacionOkHelper.Mostrar(owner, mensaje, titulo, autoCerrarSegundos, bloquearHastaFin);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Every image listed here is ended, along with its process tree, before each download and
        /// before running the installer.
        /// </summary>
        private static readonly string[] PROCESOS_DRAROTRA =
        {
"DraroTra.exe","VentasTouchWPF.exe","servidor.exe","SqlMatriz.exe","Barra.exe","WatchDog.exe",
"OperacionOk2.exe","TecladoTouchWPF.exe","TecladoTouchWPF2.exe","ActEstructuraBD.exe","SelectBd.exe",
"BackupTr.exe","Restore.exe","InstaladorBD.exe","ExportarBd.exe","ConfigurarCertificados.exe",
"LicUpdater.exe","ManualCert.exe","MensajeFW.exe","ConfirmacionCritica2.exe","SqlErrorDisplay2.exe",
"MuestraSqlWpf.exe","AyudaOnline2.exe","MenuSalida2.exe","ProcesoNb.exe","LostApp2.exe","DiscoDuroLleno2.exe",
"PrintTicket.exe","SilentPrintWpf.exe","ImagenesWeb.exe","DescargasEasy2.exe","ActualizaAct.exe","InstalaAct.exe",
"EasyLoad.exe","VideoLienzo.exe","EnvioEmail.exe","nmap.exe","jasperstarter.exe","TicketConfigWPF.exe","VenceCertificado.exe",
"CuentasPagos2.exe","AccesosEasy2.exe","ResetWin.exe","ConfigListaMayoreo.exe","ReportesB.exe","PresupuestosWpf.exe",
"MayoreoVolumenWPF.exe","ImportarExcel.exe","CopyFiles.exe","ApartadosWpf.exe","AltaProdB.exe","SetuplogoWpf.exe",
"CfgCorte.exe","ImpMatriz.exe","ProcessSq.exe","Xmlpr.exe","LicenciaSerieB.exe","Lectural.exe","Configurar_Puertos.exe",
"DesactivarActualizaciones.exe","WindowsProc.exe","PlantillasExcel.exe","PrecioOficina.exe","AudioInicio.exe","PopUpN2.exe",
"SesionL.exe","NotUpdateWindows.exe","LogoOem.exe","PathSistema.exe","Defender.exe","UpdLex.exe","Pass1.exe","InfRed2.exe",
"RegLic.exe","Down.exe","Dns.exe","Geolocalizacion.exe","Cedula.exe","Requisitos.exe","PreciosTimbres2.exe","CambioF2.exe",
"PreguntaF2.exe","El_teclado.exe","ReiniciaApaga.exe","UnlockPortWindow.exe","Bascua.exe","DesbloquearPuerto.exe","CorteBasicoW.exe",
"AccesosPorCarpeta.exe","ReportDW.exe","VozW.exe","VencidaW.exe","panel_password.exe","reportesy.exe","codeqr.exe",
"Enrollment.exe","Reconocimiento_voz.exe","matrix.exe","ocultarcarpetaspy.exe","optimizawin.exe",
"cfdicer.exe","bd.exe","iniciowin.exe","cerrarprocesos.exe",
"cerrarcarpetas.exe","activarbiosqunum.exe","accesodirecto.exe","abrecarpetas.exe","checadorprecios.exe",
"protoc.exe","sql_query_export.exe","copia_carpeta.exe","codigo_barras.exe","codebar.exe",
"tarjeta_identidad_gui.exe","criptomonedas.exe","cuadricula.exe","change_utf8mb4.exe","tomatoffc.exe","reconocimiento_voz_guarda.exe",
"reconocimiento_facial.exe","matavirus.exe","ftp.exe","instalador_bibliotecas.exe",
"zip_files.exe","toexcel.exe","share_folder.exe","resolucionpantalla.exe","printcode.exe",
"openfire.exe","myini.exe","file_encryption.exe","descargas.exe","voz2.exe","AltasWPF.exe","devcon.exe"
};



        /// <summary>
        /// These are the Windows address family values that GetExtendedTcpTable expects, not the
        /// AddressFamily enum values.
        /// </summary>
        private const int AF_INET = 2;
        private const int AF_INET6 = 23;

        // ✅ Necesario para leer puertos en PID (SYSTEM 4) y poder liberar 5005 bien
        [DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern uint GetExtendedTcpTable(
            IntPtr pTcpTable,
            ref int dwOutBufLen,
            bool sort,
            int ipVersion,
            TCP_TABLE_CLASS tblClass,
            uint reserved
        );

        /// <summary>
        /// LISTEN must stay 2 to match the native state values. Only rows in that state are
        /// reported as owners of the port.
        /// </summary>
        private enum MIB_TCP_STATE : uint
        {
            MIB_TCP_STATE_CLOSED = 1,
            MIB_TCP_STATE_LISTEN = 2,
            MIB_TCP_STATE_SYN_SENT = 3,
            MIB_TCP_STATE_SYN_RCVD = 4,
            MIB_TCP_STATE_ESTAB = 5,
            MIB_TCP_STATE_FIN_WAIT1 = 6,
            MIB_TCP_STATE_FIN_WAIT2 = 7,
            MIB_TCP_STATE_CLOSE_WAIT = 8,
            MIB_TCP_STATE_CLOSING = 9,
            MIB_TCP_STATE_LAST_ACK = 10,
            MIB_TCP_STATE_TIME_WAIT = 11,
            MIB_TCP_STATE_DELETE_TCB = 12
        }

        /// <summary>
        /// The values are positional and must match the native enum. TCP_TABLE_OWNER_PID_ALL is 5,
        /// and it is the only class whose rows include the owning PID in the layout read below.
        /// </summary>
        private enum TCP_TABLE_CLASS
        {
            TCP_TABLE_BASIC_LISTENER,
            TCP_TABLE_BASIC_CONNECTIONS,
            TCP_TABLE_BASIC_ALL,
            TCP_TABLE_OWNER_PID_LISTENER,
            TCP_TABLE_OWNER_PID_CONNECTIONS,
            TCP_TABLE_OWNER_PID_ALL,
            TCP_TABLE_OWNER_MODULE_LISTENER,
            TCP_TABLE_OWNER_MODULE_CONNECTIONS,
            TCP_TABLE_OWNER_MODULE_ALL
        }

        /// <summary>
        /// Field order and types must match the native IPv4 row exactly (6 DWORDs = 24 bytes).
        /// rowSize is taken from this struct, so any mismatch misreads every row after the first.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MIB_TCPROW_OWNER_PID
        {
            public uint dwState;
            public uint dwLocalAddr;
            public uint dwLocalPort;
            public uint dwRemoteAddr;
            public uint dwRemotePort;
            public uint dwOwningPid;
        }

        /// <summary>
        /// The native IPv6 row is 16 + 4 + 4 + 16 + 4 + 4 + 4 + 4 = 56 bytes. The ByValArray sizes
        /// keep the addresses inline so the offsets of dwLocalPort, State and dwOwningPid line up.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MIB_TCP6ROW_OWNER_PID
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] ucLocalAddr;
            public uint dwLocalScopeId;
            public uint dwLocalPort;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] ucRemoteAddr;
            public uint dwRemoteScopeId;
            public uint dwRemotePort;
            public uint State;
            public uint dwOwningPid;
        }

    }
}
