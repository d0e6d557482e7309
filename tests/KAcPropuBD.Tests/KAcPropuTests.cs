/*
 * xUnit tests drive KAcPropu against the stub application server, which ServidorPrueba runs as a
 * child process. KAcPropuTests shares one server across its tests through IClassFixture, while
 * xUnit builds a new test instance for each test, so each test gets a freshly logged-in client and
 * disposes it afterward. The server keeps its tables, parameters and process list in static
 * fields, so data from one test stays visible to later tests in the same run. ReconexionTests
 * start their own servers so they can kill and restart them under connected clients.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

namespace KAcPropuBD.Tests
{
    // Las llamadas de KAcPropu contra un mismo servidor sustituto
    public class KAcPropuTests : IClassFixture<ServidorPrueba>, IDisposable
    {
        ServidorPrueba g_servidor;
        KAcPropu g_cliente;
        object g_data_out;
        string g_txtError;

        /// <summary>
        /// xUnit passes the same fixture instance to every test of this class, and Conectar logs
        /// the new client in before the test body runs.
        /// </summary>
        public KAcPropuTests(ServidorPrueba p_servidor)
        {
            g_servidor = p_servidor;
            g_cliente = p_servidor.Conectar();
        }

        // cierra la sesion de cada prueba, como un cliente MIDAS: con las sesiones abiertas las pruebas se colgaban a veces bajo Mono
        public void Dispose()
        {
            g_cliente.Dispose();
        }

        [Fact]
        public void ProgramLogin_AceptaLaClaveYRechazaOtra()
        {
            // A wrong password returns 1 and leaves the session not logged in; the second call,
            // with the right password, logs it in again.
            Assert.Equal(1, g_cliente.ProgramLogin(new object[] { "ana", "mala" }, out g_data_out, out g_txtError));
            Assert.Equal("Usuario o clave incorrectos", g_txtError);
            Assert.Equal(0, g_cliente.ProgramLogin(new object[] { "ana", "clave" }, out g_data_out, out g_txtError));
            Assert.Equal(new object[] { "ana" }, g_data_out);
        }

        [Fact]
        public void DatosDelProveedor_SeEscribenYLeenPorEmpresa()
        {
            g_cliente.AsignaEmpresa(new object[] { "E1" });
            int v_errores, v_recsOut;
            object v_owner = null;
            // The stub server returns null here, and the client is expected to hand that back as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, g_cliente.AS_ApplyUpdates("dspEmpleados", new object[] { 1, "Ana" }, 0, out v_errores, ref v_owner));
            Assert.Equal(DBNull.Value, g_cliente.AS_ApplyUpdates("dspEmpleados", new object[] { 2, "Luis" }, 0, out v_errores, ref v_owner));

            object v_params = DBNull.Value;
            // With a Count of -1 the server takes all rows in the order they were written; Params
            // goes in as DBNull.Value and is expected back as an empty string.
            Assert.Equal(new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, g_cliente.AS_GetRecords("dspEmpleados", -1, out v_recsOut, 0, null, ref v_params, ref v_owner));
            Assert.Equal("", v_params);
            // A Count of 1 returns only the first row, {1, Ana}, and RecsOut is that array's
            // length, 1.
            Assert.Equal(new object[] { new object[] { 1, "Ana" } }, g_cliente.AS_GetRecords("dspEmpleados", 1, out v_recsOut, 0, "", ref v_params, ref v_owner));
            Assert.Equal(1, v_recsOut);
            // Provider names are the keys under the prefix E1|, with the prefix removed.
            Assert.Equal(new object[] { "dspEmpleados" }, g_cliente.AS_GetProviderNames());

            g_cliente.AsignaEmpresa(new object[] { "E2" });
            // Under E2 the key E2|dspEmpleados does not exist; AS_GetRecords only looks it up and
            // never creates it, so the provider list below stays empty too.
            Assert.Empty((object[])g_cliente.AS_GetRecords("dspEmpleados", -1, out v_recsOut, 0, "", ref v_params, ref v_owner));
            Assert.Empty((object[])g_cliente.AS_GetProviderNames());
        }

        [Fact]
        public void AS_ExecuteYPeticiones_DevuelvenLoEnviado()
        {
            object v_params = new object[] { "p1", 7 };
            object v_owner = null;
            // This session never called AsignaEmpresa, so the parameters are stored under the
            // empty company and read back from it by AS_GetParams.
            g_cliente.AS_Execute("dspParams", "DELETE", ref v_params, ref v_owner);
            Assert.Equal(new object[] { "p1", 7 }, g_cliente.AS_GetParams("dspParams", ref v_owner));
            Assert.Equal("fila", g_cliente.AS_RowRequest("dspParams", "fila", 0, ref v_owner));
            // DBNull.Value sent as Data is expected to come back as a one-element array holding an
            // empty string.
            Assert.Equal(new object[] { "" }, g_cliente.AS_DataRequest("dspParams", DBNull.Value));
        }

        [Fact]
        public void Generic_ConArregloYConDBNull()
        {
            Assert.Equal(2, g_cliente.Generic(new object[] { "a", "b" }, out g_data_out));
            Assert.Equal(new object[] { "a", "b" }, g_data_out);
            // The server returns the length of the array it received, so a result of 1 shows that
            // DBNull.Value arrived as a one-element array, {""}.
            Assert.Equal(1, g_cliente.Generic(DBNull.Value, out g_data_out));
            Assert.Equal(new object[] { "" }, g_data_out);
        }

        [Fact]
        public void BuscarFechaServidor_EsAhora()
        {
            // The server and the test run on the same machine, so a one-minute window covers only
            // call latency.
            Assert.InRange(g_cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            g_cliente.ActualizarSalidas("PRG042");
            // ActualizarSalidas returns nothing, so the test waits for the server's log line,
            // ActualizarSalidas followed by the code, to arrive through the redirected output
            // before it checks.
            Thread.Sleep(200);
            Assert.True(g_servidor.Escribio("ActualizarSalidas PRG042"));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_UnaRutaPorPrograma()
        {
            g_cliente.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "x", "A", "ana", out g_data_out);
            Assert.Equal(new object[] { "NM001/x", "NM002/x" }, g_data_out);
        }

        [Fact]
        public void GenerarRMT_CuentaLosDatos()
        {
            Assert.Equal(3, g_cliente.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL_YSuErrorSiEstaVacia()
        {
            Assert.Equal(0, g_cliente.EjecutarSQL(new object[] { "SELECT 1" }, out g_data_out, out g_txtError));
            Assert.Equal(new object[] { "SELECT 1" }, g_data_out);
            Assert.Equal(1, g_cliente.EjecutarSQL(new object[] { "" }, out g_data_out, out g_txtError));
            Assert.Equal("Sentencia SQL vacia", g_txtError);
        }

        [Fact]
        public void Procesar_LuegoProgresoDeSuNumero()
        {
            // The process number counts every Procesar call on this server run, including calls
            // from other tests, so the test reads the number instead of assuming 1.
            Assert.Equal(0, g_cliente.Procesar(new object[] { "NOMINA" }, out g_data_out, out g_txtError));
            object v_numero = ((object[])g_data_out)[0];
            Assert.Equal(0, g_cliente.Progreso(new object[] { v_numero }, out g_data_out, out g_txtError));
            Assert.Equal(new object[] { v_numero, 100 }, g_data_out);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            // After Dispose, calls are expected to throw COMException. The class's Dispose then
            // disposes this same client again, so a second Dispose must not throw.
            g_cliente.Dispose();
            Assert.Throws<COMException>(() => g_cliente.Generic(new object[] { "a" }, out g_data_out));
        }

        [Fact]
        public void LlamadaSinIngreso_LlevaElMensajeDelServidor()
        {
            // This client never logs in, so the server's fault, which names ProgramLogin, is
            // expected inside the COMException message.
            using (KAcPropu v_sinIngreso = new KAcPropu())
            {
                v_sinIngreso.Set_Appserver("localhost:" + g_servidor.Puerto, "KAcPropuWCF");
                Assert.Contains("ProgramLogin", Assert.Throws<COMException>(() => v_sinIngreso.BuscarFechaServidor()).Message);
            }
        }
    }

    // InicializaServer: tras caerse la conexion vuelve a crear el canal, ingresa y repite la llamada;
    // una escritura que vence el tiempo (Mono lo vence al caerse el servidor) no se repite
    public class ReconexionTests
    {
        object g_data_out;
        string g_txtError;

        [Fact]
        public void TrasReiniciarElServidor_AS_GetRecordsReingresaYLasEscriturasNoSeRepiten()
        {
            using (ServidorPrueba v_servidor = new ServidorPrueba())
            {
                // All four clients log in to the first process, which is then killed and started
                // again on the same port with the same password.
                KAcPropu v_clienteA = v_servidor.Conectar();
                KAcPropu v_clienteB = v_servidor.Conectar();
                KAcPropu v_clienteC = v_servidor.Conectar();
                KAcPropu v_clienteD = v_servidor.Conectar();
                v_servidor.Dispose();
                v_servidor.Iniciar(ServidorPrueba.Clave);

                // A's first write after the restart fails and asks the user to log in again, and
                // the server log shows that EjecutarSQL never reached the new process.
                Assert.Contains("ingrese nuevamente", Assert.Throws<COMException>(() => v_clienteA.EjecutarSQL(new object[] { "SELECT 1" }, out g_data_out, out g_txtError)).Message);
                int v_recsOut, v_errores;
                object v_params = DBNull.Value, v_owner = null;
                // A write through a dropped connection is expected to fail, not to be repeated.
                Assert.Throws<COMException>(() => v_clienteD.AS_ApplyUpdates("dspEmpleados", new object[] { 1, "Ana" }, 0, out v_errores, ref v_owner));
                // A read from B succeeds after the restart and comes back empty, because the new
                // process starts with empty tables.
                Assert.Empty((object[])v_clienteB.AS_GetRecords("dspEmpleados", -1, out v_recsOut, 0, "", ref v_params, ref v_owner));
                Assert.Throws<COMException>(() => v_clienteC.Generic(new object[] { "a" }, out g_data_out));
                Assert.False(v_servidor.Escribio("EjecutarSQL"));
                // A's next call succeeds, so after the failed call A's session is logged in on the
                // new process.
                Assert.Equal(0, v_clienteA.EjecutarSQL(new object[] { "SELECT 1" }, out g_data_out, out g_txtError));
            }
        }

        [Fact]
        public void ReingresoRechazado_LanzaElErrorDelIngreso()
        {
            using (ServidorPrueba v_servidor = new ServidorPrueba())
            {
                KAcPropu v_cliente = v_servidor.Conectar();
                v_servidor.Dispose();
                v_servidor.Iniciar("otra");

                // Restarted with another password, the automatic login is rejected, and its error
                // text becomes the exception message exactly.
                Assert.Equal("Usuario o clave incorrectos", Assert.Throws<COMException>(() => v_cliente.EjecutarSQL(new object[] { "SELECT 1" }, out g_data_out, out g_txtError)).Message);
            }
        }
    }
}
