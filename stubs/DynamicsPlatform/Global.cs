// Stand-in for the ERP server's infolog (Dynamics.AX.Application.Global.info), which only the host
// server provides: each message is written to standard output.
using System;

namespace Dynamics.AX.Application
{
    public static class Global
    {
        public static void info(string _message)
        {
            Console.WriteLine(_message);
        }
    }
}
