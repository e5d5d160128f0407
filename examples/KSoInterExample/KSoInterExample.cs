// Plays the Delphi client's part: loads KSoInterBD.KSoInter, connects, logs in and asks the server for its date and providers.
using System;
using KSoInterBD;

namespace KSoInterExample
{
    /// <summary>
    /// Cliente de ejemplo: HOST PORT USER PASSWORD
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Disposing KSoInter closes the connection to the server.
            using (KSoInter l_kso = new KSoInter())
            {
                l_kso.Set_Appserver(args[0], args[1]);
                Object l_data_out;
                String l_txtError;
                // The login must come first, because the server refuses other calls on a session
                // that has not logged in.
                Int32 l_resultado = l_kso.ProgramLogin(new object[] { args[2], args[3] }, out l_data_out, out l_txtError);
                Console.WriteLine(l_resultado + " " + l_txtError);
                if (l_resultado == 0)
                {
                    Console.WriteLine(l_kso.BuscarFechaServidor());
                    Console.WriteLine(l_kso.AS_GetProviderNames());
                }
            }
        }
    }
}
