using System;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

namespace KAcPropuBD.Tests
{
    // Un trabajo de KAcPropu por prueba, contra un mismo servidor sustituto
    public class KAcPropuTests : IClassFixture<ServidorPrueba>
    {
        ServidorPrueba g_servidor;
        object v_data_out;
        string v_txtError;

        public KAcPropuTests(ServidorPrueba p_servidor)
        {
            g_servidor = p_servidor;
        }

        [Fact]
        public void ProgramLogin_AceptaLaClaveYRechazaOtra()
        {
            KAcPropu v_cliente = new KAcPropu();
            v_cliente.Set_Appserver("localhost:" + g_servidor.Puerto, "KAcPropuWCF");
            Assert.Equal(1, v_cliente.ProgramLogin(new object[] { "ana", "mala" }, out v_data_out, out v_txtError));
            Assert.Equal("Usuario o clave incorrectos", v_txtError);
            Assert.Equal(0, v_cliente.ProgramLogin(new object[] { "ana", "clave" }, out v_data_out, out v_txtError));
            Assert.Equal(new object[] { "ana" }, v_data_out);
        }

        [Fact]
        public void DatosDelProveedor_SeEscribenYLeenPorEmpresa()
        {
            KAcPropu v_cliente = g_servidor.Conectar();
            v_cliente.AsignaEmpresa(new object[] { "E1" });
            int v_errores, v_recsOut;
            object v_owner = null;
            Assert.Equal(DBNull.Value, v_cliente.AS_ApplyUpdates("dspEmpleados", new object[] { 1, "Ana" }, 0, out v_errores, ref v_owner));
            Assert.Equal(DBNull.Value, v_cliente.AS_ApplyUpdates("dspEmpleados", new object[] { 2, "Luis" }, 0, out v_errores, ref v_owner));

            object v_params = DBNull.Value;
            Assert.Equal(new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, v_cliente.AS_GetRecords("dspEmpleados", -1, out v_recsOut, 0, null, ref v_params, ref v_owner));
            Assert.Equal("", v_params);
            Assert.Equal(new object[] { new object[] { 1, "Ana" } }, v_cliente.AS_GetRecords("dspEmpleados", 1, out v_recsOut, 0, "", ref v_params, ref v_owner));
            Assert.Equal(1, v_recsOut);
            Assert.Equal(new object[] { "dspEmpleados" }, v_cliente.AS_GetProviderNames());

            v_cliente.AsignaEmpresa(new object[] { "E2" });
            Assert.Empty((object[])v_cliente.AS_GetRecords("dspEmpleados", -1, out v_recsOut, 0, "", ref v_params, ref v_owner));
            Assert.Empty((object[])v_cliente.AS_GetProviderNames());
        }

        [Fact]
        public void AS_ExecuteYPeticiones_DevuelvenLoEnviado()
        {
            KAcPropu v_cliente = g_servidor.Conectar();
            object v_params = new object[] { "p1", 7 };
            object v_owner = null;
            v_cliente.AS_Execute("dspParams", "DELETE", ref v_params, ref v_owner);
            Assert.Equal(new object[] { "p1", 7 }, v_cliente.AS_GetParams("dspParams", ref v_owner));
            Assert.Equal("fila", v_cliente.AS_RowRequest("dspParams", "fila", 0, ref v_owner));
            Assert.Equal(new object[] { "" }, v_cliente.AS_DataRequest("dspParams", DBNull.Value));
        }

        [Fact]
        public void Generic_ConArregloYConDBNull()
        {
            KAcPropu v_cliente = g_servidor.Conectar();
            Assert.Equal(2, v_cliente.Generic(new object[] { "a", "b" }, out v_data_out));
            Assert.Equal(new object[] { "a", "b" }, v_data_out);
            Assert.Equal(1, v_cliente.Generic(DBNull.Value, out v_data_out));
            Assert.Equal(new object[] { "" }, v_data_out);
        }

        [Fact]
        public void BuscarFechaServidor_EsAhora()
        {
            Assert.InRange(g_servidor.Conectar().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            g_servidor.Conectar().ActualizarSalidas("PRG042");
            Thread.Sleep(200);
            Assert.True(g_servidor.Escribio("ActualizarSalidas PRG042"));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_UnaRutaPorPrograma()
        {
            g_servidor.Conectar().BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "x", "A", "ana", out v_data_out);
            Assert.Equal(new object[] { "NM001/x", "NM002/x" }, v_data_out);
        }

        [Fact]
        public void GenerarRMT_CuentaLosDatos()
        {
            Assert.Equal(3, g_servidor.Conectar().GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL_YSuErrorSiEstaVacia()
        {
            KAcPropu v_cliente = g_servidor.Conectar();
            Assert.Equal(0, v_cliente.EjecutarSQL(new object[] { "SELECT 1" }, out v_data_out, out v_txtError));
            Assert.Equal(new object[] { "SELECT 1" }, v_data_out);
            Assert.Equal(1, v_cliente.EjecutarSQL(new object[] { "" }, out v_data_out, out v_txtError));
            Assert.Equal("Sentencia SQL vacia", v_txtError);
        }

        [Fact]
        public void Procesar_LuegoProgresoDeSuNumero()
        {
            KAcPropu v_cliente = g_servidor.Conectar();
            Assert.Equal(0, v_cliente.Procesar(new object[] { "NOMINA" }, out v_data_out, out v_txtError));
            object v_numero = ((object[])v_data_out)[0];
            Assert.Equal(0, v_cliente.Progreso(new object[] { v_numero }, out v_data_out, out v_txtError));
            Assert.Equal(new object[] { v_numero, 100 }, v_data_out);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            KAcPropu v_cliente = g_servidor.Conectar();
            v_cliente.Dispose();
            Assert.Throws<COMException>(() => v_cliente.Generic(new object[] { "a" }, out v_data_out));
        }

        [Fact]
        public void LlamadaSinIngreso_LlevaElMensajeDelServidor()
        {
            KAcPropu v_cliente = new KAcPropu();
            v_cliente.Set_Appserver("localhost:" + g_servidor.Puerto, "KAcPropuWCF");
            Assert.Contains("ProgramLogin", Assert.Throws<COMException>(() => v_cliente.BuscarFechaServidor()).Message);
        }
    }

    // InicializaServer: tras caerse la conexion vuelve a crear el canal, ingresa y repite la llamada
    public class ReconexionTests
    {
        object v_data_out;
        string v_txtError;

        [Fact]
        public void TrasReiniciarElServidor_EjecutarSQLYAS_GetRecordsReingresan()
        {
            using (ServidorPrueba v_servidor = new ServidorPrueba())
            {
                KAcPropu v_clienteA = v_servidor.Conectar();
                KAcPropu v_clienteB = v_servidor.Conectar();
                KAcPropu v_clienteC = v_servidor.Conectar();
                v_servidor.Dispose();
                v_servidor.Iniciar(ServidorPrueba.Clave);

                Assert.Equal(0, v_clienteA.EjecutarSQL(new object[] { "SELECT 1" }, out v_data_out, out v_txtError));
                int v_recsOut;
                object v_params = DBNull.Value, v_owner = null;
                Assert.Empty((object[])v_clienteB.AS_GetRecords("dspEmpleados", -1, out v_recsOut, 0, "", ref v_params, ref v_owner));
                Assert.Throws<COMException>(() => v_clienteC.Generic(new object[] { "a" }, out v_data_out));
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

                Assert.Equal("Usuario o clave incorrectos", Assert.Throws<COMException>(() => v_cliente.EjecutarSQL(new object[] { "SELECT 1" }, out v_data_out, out v_txtError)).Message);
            }
        }
    }
}
