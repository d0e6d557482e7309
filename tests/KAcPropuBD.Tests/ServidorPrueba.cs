/*
 * Runs the stub AppServer.exe under mono as a child process on a free loopback port, captures its
 * output lines, and hands out clients logged in as Usuario. Dispose kills the process, and Iniciar
 * can then start it again on the same Puerto.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace KAcPropuBD.Tests
{
    // El servidor de aplicaciones sustituto (stubs/AppServer) como proceso hijo
    public class ServidorPrueba : IDisposable
    {
        public const string Usuario = "ana";
        public const string Clave = "clave";
        public readonly int Puerto;
        readonly List<string> g_lineas = new List<string>();
        Process g_proceso;

        public ServidorPrueba()
        {
            // Port 0 lets the system pick a free port; the listener is stopped so the child can
            // bind it, and Puerto stays fixed so that restarts reuse it.
            TcpListener v_libre = new TcpListener(IPAddress.Loopback, 0);
            v_libre.Start();
            Puerto = ((IPEndPoint)v_libre.LocalEndpoint).Port;
            v_libre.Stop();
            Iniciar(Clave);
        }

        public void Iniciar(string p_clave)
        {
            // Clearing the lines keeps Escribio from matching output of an earlier process.
            lock (g_lineas) { g_lineas.Clear(); }
            string v_exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppServer.exe");
            // The arguments follow the stub's order: port, user, password.
            g_proceso = Process.Start(new ProcessStartInfo("mono", v_exe + " " + Puerto + " " + Usuario + " " + p_clave) { UseShellExecute = false, RedirectStandardOutput = true });
            // The handler runs on another thread, hence the lock; a null Data marks the end of the
            // stream.
            g_proceso.OutputDataReceived += (s, e) => { lock (g_lineas) { if (e.Data != null) { g_lineas.Add(e.Data); } } };
            g_proceso.BeginOutputReadLine();
            // This waits up to 200 × 50 ms = 10 s for the listening line and returns silently if
            // it never appears.
            for (int i = 0; i < 200 && !Escribio("Escuchando"); i++)
            {
                Thread.Sleep(50);
            }
        }

        public bool Escribio(string p_texto)
        {
            lock (g_lineas)
            {
                return g_lineas.Exists(l => l.Contains(p_texto));
            }
        }

        public KAcPropu Conectar()
        {
            KAcPropu v_cliente = new KAcPropu();
            v_cliente.Set_Appserver("localhost:" + Puerto, "KAcPropuWCF");
            object v_data_out;
            string v_txtError;
            v_cliente.ProgramLogin(new object[] { Usuario, Clave }, out v_data_out, out v_txtError);
            return v_cliente;
        }

        public void Dispose()
        {
            // Waiting for exit lets the old process end before Iniciar starts another on the same
            // port.
            g_proceso.Kill();
            g_proceso.WaitForExit();
        }
    }
}
