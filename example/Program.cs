// Does the desktop client's part: calls KNmParss as a COM caller would, with object[] arrays
// DBNull where a value is empty and null for an unset variant. Usage: Example.exe HOST PORT USER
using System;
using KNmParssBD;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            KNmParss server = new KNmParss();
            server.Set_Appserver(args[0], args[1]);
            object login;
            string error;
            int result = server.ProgramLogin(new object[] { args[2] }, out login, out error);
            Console.WriteLine("ProgramLogin: {0} {1} {2}", result, Show(login), error);
            Console.WriteLine("BuscarFechaServidor: {0}", server.BuscarFechaServidor());

            int errorCount;
            object ownerData = null;
            server.AS_ApplyUpdates("Clientes", "Ana Perez", 0, out errorCount, ref ownerData);
            int recsOut;
            object param = DBNull.Value;
            object records = server.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref param, ref ownerData);
            Console.WriteLine("AS_GetRecords: {0} record(s) {1}", recsOut, records);

            object sqlOut;
            result = server.EjecutarSQL(new object[] { "SELECT 1" }, out sqlOut, out error);
            Console.WriteLine("EjecutarSQL: {0} {1} {2}", result, Show(sqlOut), error);
            server.Dispose();
        }

        static string Show(object value)
        {
            object[] items = value as object[];
            return items == null ? Convert.ToString(value) : "[" + string.Join(", ", items) + "]";
        }
    }
}
