// Stand-in for the outside allalor.common logging library: writes to standard error.
using System;

namespace allalor.common.log
{
    public static class Log
    {
        public static void Error(string format, params object[] args)
        {
            Console.Error.WriteLine(format, args);
        }
    }
}
