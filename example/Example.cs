// Plays the desktop client's part: Example host port user password [sql arguments...]
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using KNmRtisuBD;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Expects host, port, user and password as the first four arguments; every argument after
        /// those is SQL input.
        /// </summary>
        public static void Main(string[] args)
        {
            KNmRtisu server = new KNmRtisu();
            try
            {
                server.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                int code = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + code + " " + error);
                // A code of 1 ends the run here, but the finally block still disposes the server.
                if (code == 1)
                    return;

                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());

                object sqlOut;
                // Each argument after the fourth becomes one element of the SQL input; with none,
                // an empty array is sent.
                int rows = server.EjecutarSQL(args.Skip(4).ToArray<object>(), out sqlOut, out error);
                Console.WriteLine("EjecutarSQL: " + rows + " {" + string.Join(", ", (object[])sqlOut) + "} " + error);

                int errorCount;
                object owner = "";
                // Stores a packet of UTF-8 bytes under provider clientes, for example "1;ana" for
                // user ana, which AS_GetRecords below reads back by the same name.
                server.AS_ApplyUpdates("clientes", Encoding.UTF8.GetBytes("1;" + args[2]), -1, out errorCount, ref owner);
                Console.WriteLine("AS_ApplyUpdates: " + errorCount + " errors");

                int recsOut;
                object parameters = DBNull.Value;
                // The byte[] cast relies on the packet coming back as the bytes that were written
                // above.
                byte[] packet = (byte[])server.AS_GetRecords("clientes", -1, out recsOut, 0, "", ref parameters, ref owner);
                Console.WriteLine("AS_GetRecords: " + recsOut + " " + Encoding.UTF8.GetString(packet));
            }
            catch (COMException ex)
            {
                // Server faults and lost connections both reach the caller as COMException.
                Console.WriteLine("COMException: " + ex.Message);
            }
            finally
            {
                // Runs on every path, including the early return after a refused login, so the
                // channel is always closed.
                server.Dispose();
            }
        }
    }
}
