using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using System.Windows.Forms;


namespace Oozi
{
#if WINDOWS || XBOX
    static class Program
    {
        public static bool retryLaunch;
        public static bool xnaFound;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            RunGame(args);
        }

        static void RunGame(string[] args)
        {
            bool hasArgs = false;
            foreach (string arg in args)
            {
                if (arg.Contains("#norestart#"))
                {
                    hasArgs = true;
                }
            }
            retryLaunch = false;
            {
                {
                    if (System.Diagnostics.Debugger.IsAttached)
                    {               
                        StartGame(args); 

                    }
                    else
                    {
                        try
                        {                                   
                            StartGame(args); 
                        }
                        catch (Exception ex)
                        {
                            if (!xnaFound)
                            {
                                var file = System.Diagnostics.Process.GetCurrentProcess().Modules[0].FileName.
                                    Replace("Oozi.exe", "XNA4.0.msi");
                                Process xna = Process.Start(file, "/qb");
                                while (!xna.HasExited)
                                {
                                    System.Threading.Thread.Sleep(1000);
                                }
                                retryLaunch = true;
                            }
                            else
                            {
                                MessageBox.Show(ex.ToString());
                            }
                        }
                    }
                    {
                        {
                            if (retryLaunch)
                            {
                                string s = "";
                                for (int i = 0; i < args.Length; i++)
                                {
                                    s += args[i] + ((i < args.Length - 1) ? " " : "");
                                }
                                s += " #norestart#";
                                try
                                {
                                    if (!hasArgs)
                                    {
                                        Process retry = Process.Start(System.Diagnostics.Process.GetCurrentProcess().Modules[0].FileName, s);
                                        while (!retry.HasExited)
                                        {
                                            System.Threading.Thread.Sleep(1000);
                                        }
                                    }
                                }
                                catch (Exception)
                                {

                                }
                            }
                        }
                    }
                }
            }
        }

        private static void StartGame(string[] args)
        {
            using (TheGame game = new TheGame(args))
            {
                game.Run();
            }
        }
    }
#endif
}
