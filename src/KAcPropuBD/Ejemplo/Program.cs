// Hace lo que un cliente MIDAS: uso: mono Ejemplo.exe <host:puerto> <usuario> <clave>
using System;
using KAcPropuBD;

namespace Ejemplo
{
    class Program
    {
        static void Main(string[] args)
        {
            // The first argument is host:port and KAcPropuWCF is the service name the stub server
            // hosts; args[1] and args[2] are the user and password.
            KAcPropu v_servidor = new KAcPropu();
            v_servidor.Set_Appserver(args[0], "KAcPropuWCF");

            object v_data_out;
            string v_txtError;
            // Login must come first, because the stub server rejects any other call on a session
            // that has not logged in; a return of 1 means rejection, with the reason in
            // v_txtError.
            if (v_servidor.ProgramLogin(new object[] { args[1], args[2] }, out v_data_out, out v_txtError) == 1)
            {
                Console.WriteLine("Ingreso rechazado: " + v_txtError);
                v_servidor.Dispose();
                return;
            }
            Console.WriteLine("Ingreso de " + ((object[])v_data_out)[0]);

            // Provider data is kept per company, so the writes and reads below all use company 01.
            v_servidor.AsignaEmpresa(new object[] { "01" });

            int v_errores;
            object v_owner = null;
            v_servidor.AS_ApplyUpdates("dspEmpleados", new object[] { 1, "Ana" }, 0, out v_errores, ref v_owner);
            v_servidor.AS_ApplyUpdates("dspEmpleados", new object[] { 2, "Luis" }, 0, out v_errores, ref v_owner);

            int v_recsOut;
            object v_params = DBNull.Value;
            // A Count of -1 asks for every record, and each element of the result is one row, such
            // as {1, Ana}.
            object[] v_registros = (object[])v_servidor.AS_GetRecords("dspEmpleados", -1, out v_recsOut, 0, "", ref v_params, ref v_owner);
            Console.WriteLine("Registros leidos: " + v_recsOut);
            foreach (object[] v_registro in v_registros)
            {
                Console.WriteLine("  " + string.Join(" ", v_registro));
            }

            Console.WriteLine("Fecha del servidor: " + v_servidor.BuscarFechaServidor());

            v_servidor.EjecutarSQL(new object[] { "UPDATE empleados SET activo = 1" }, out v_data_out, out v_txtError);
            Console.WriteLine("EjecutarSQL: " + ((object[])v_data_out)[0]);

            v_servidor.Procesar(new object[] { "NOMINA" }, out v_data_out, out v_txtError);
            // Procesar's output, whose first element is the process number, goes unchanged to
            // Progreso, which answers with that number and a percentage.
            v_servidor.Progreso(v_data_out, out v_data_out, out v_txtError);
            Console.WriteLine("Proceso " + ((object[])v_data_out)[0] + ": " + ((object[])v_data_out)[1] + "%");

            v_servidor.Dispose();
        }
    }
}
