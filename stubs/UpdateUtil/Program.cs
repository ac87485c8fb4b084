/*
 * Stand-in for the device maker's updater, which the program's Update button starts as
 * UpdateUtil\UpdateUtil.exe "ip:port" beside XSpliteS.exe, or, while it runs, signals through
 * its named event UpdateEvent. It only shows that it started, with which argument, and each
 * signal; it updates nothing. Not part of the program.
 */
using System;
using System.Threading;

namespace UpdateUtil
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine("updater stand-in started, device: [{0}]", string.Join(" ", args));
            using (EventWaitHandle update = new EventWaitHandle(false, EventResetMode.AutoReset, "UpdateEvent"))
            {
                Console.WriteLine("waiting for UpdateEvent; close the window to stop");
                for (int count = 1; update.WaitOne(); count++)
                {
                    Console.WriteLine("{0:HH:mm:ss} UpdateEvent signal {1}", DateTime.Now, count);
                }
            }
        }
    }
}
