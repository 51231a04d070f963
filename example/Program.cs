/*
 * Exercises each KNmRNomc operation once against the application server named on the command line.
 * It points the bridge at the host and port, then logs in with the user and password. If the login
 * returns 1, it prints the error text and exits with code 1. Otherwise it prints each call's
 * result, using Text to flatten object arrays, and disposes the bridge before returning 0.
 */
using System;
using KNmRNomcBD;

namespace Example
{
    /// <summary>
    /// Plays the desktop client: Example.exe host port user password. Logs in, calls each operation once
    /// and prints what comes back.
    /// </summary>
    static class Program
    {
        static string Text(object value)
        {
            // Arrays print as their elements in braces, so { "r1", "r2" } becomes "{ r1, r2 }".
            // Anything else goes through Convert.ToString, which gives an empty string for null.
            return value is object[] ? "{ " + string.Join(", ", (object[])value) + " }" : Convert.ToString(value);
        }

        static int Main(string[] args)
        {
            KNmRNomc bridge = new KNmRNomc();
            // args[0] and args[1] are host and port, and args[2] and args[3] are user and
            // password. With fewer than four arguments, indexing args throws before or at the
            // login.
            bridge.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            if (bridge.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) == 1)
            {
                Console.WriteLine("ProgramLogin: " + error);
                return 1;
            }
            Console.WriteLine("ProgramLogin: " + Text(dataOut));

            int recsOut, errorCount;
            object param = "2024", ownerData = null;
            Console.WriteLine("AS_GetRecords: " + bridge.AS_GetRecords("empleados", 10, out recsOut, 0, "select", ref param, ref ownerData) + ", RecsOut " + recsOut);
            Console.WriteLine("AS_ApplyUpdates: " + bridge.AS_ApplyUpdates("empleados", new byte[] { 1, 2 }, 0, out errorCount, ref ownerData).GetType().Name + ", ErrorCount " + errorCount);
            Console.WriteLine("AS_DataRequest: " + bridge.AS_DataRequest("nomina", new object[] { "dato", 3 }));
            Console.WriteLine("AS_GetProviderNames: " + bridge.AS_GetProviderNames());
            // ownerData is set again before the calls that send it, because the earlier by-ref
            // calls may have replaced it. param is reset the same way before AS_Execute.
            ownerData = "owner";
            Console.WriteLine("AS_GetParams: " + bridge.AS_GetParams("nomina", ref ownerData));
            Console.WriteLine("AS_RowRequest: " + bridge.AS_RowRequest("nomina", new byte[] { 9 }, 1, ref ownerData));
            param = 7;
            bridge.AS_Execute("nomina", "update", ref param, ref ownerData);
            // AS_Execute has no result and answers only through its ref arguments, so param and
            // ownerData are printed after the call.
            Console.WriteLine("AS_Execute: Params " + param + ", OwnerData " + ownerData);
            Console.WriteLine("Generic: " + bridge.Generic(new object[] { "a", 1.5 }, out dataOut) + " " + Text(dataOut));
            Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());
            bridge.ActualizarSalidas("NM001");
            Console.WriteLine("ActualizarSalidas: done");
            bridge.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "p=1", "A", "U01", out dataOut);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Text(dataOut));
            Console.WriteLine("GenerarRMT: " + bridge.GenerarRMT(new object[] { "r1", "r2", "r3" }));
            bridge.AsignaEmpresa(new object[] { "E01" });
            Console.WriteLine("AsignaEmpresa: done");
            Console.WriteLine("EjecutarSQL: " + bridge.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error) + " " + Text(dataOut));
            bridge.Dispose();
            return 0;
        }
    }
}
