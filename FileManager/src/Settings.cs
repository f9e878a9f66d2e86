/*
 * Keeps the last COM text and baud rate under one key in the current user's registry. The two
 * getters reload from the registry on every read. Each Save method writes one value and creates
 * the key when it is missing. Read and write failures are swallowed.
 */
using Microsoft.Win32;

namespace FileManager
{
    class Settings
    {
        private const string registryKeyRoot = @"Software\GarviRo\SP FileManager\Settings";

        private const string registryEntry_LastCOM = "LastCOM";
        private const string registryEntry_LastBaudRate = "LastBaudRate";

        /// <summary>
        /// Cached values; when the key does not exist, they keep their last value, which starts as
        /// empty and zero.
        /// </summary>
        private string lastCom = string.Empty;
        private int lastBaudRate = 0;

        public Settings()
        {
        }

        public string LastCOM
        {
            get
            {
                LoadLastCOM();
                return lastCom;
            }
        }

        public int LastBaudRate
        {
            get
            {
                LoadLastBaudRate();
                return lastBaudRate;
            }
        }
                
        public void LoadLastCOM()
        {
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(registryKeyRoot);
            if (rk != null)
            {
                try
                {
                    // A missing value gives the empty default; a value of another type fails the
                    // cast and also resets to empty.
                    lastCom = (string)rk.GetValue(registryEntry_LastCOM, "");
                }
                catch
                {
                    lastCom = "";
                }
                finally
                {
                    rk.Close();
                }
            }
        }

        public void SaveLastCOM(string com)
        {
            // CreateSubKey opens the key for writing, creating it and any missing parents first.
            RegistryKey rk = Registry.CurrentUser.CreateSubKey(registryKeyRoot);
            if (rk != null)
            {
                try
                {
                    rk.SetValue(registryEntry_LastCOM, com);
                }
                catch
                {
                }
                finally
                {
                    rk.Close();
                }
            }
        }

        public void LoadLastBaudRate()
        {
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(registryKeyRoot);
            if (rk != null)
            {
                try
                {
                    // SaveLastBaudRate stores an int, which the registry keeps as a DWORD and
                    // returns as an int; any other stored type fails the cast and gives zero.
                    lastBaudRate = (int)rk.GetValue(registryEntry_LastBaudRate, 0);
                }
                catch
                {
                    lastBaudRate = 0;
                }
                finally
                {
                    rk.Close();
                }
            }
        }

        public void SaveLastBaudRate(int baudRate)
        {
            RegistryKey rk = Registry.CurrentUser.CreateSubKey(registryKeyRoot);
            if (rk != null)
            {
                try
                {
                    rk.SetValue(registryEntry_LastBaudRate, baudRate);
                }
                catch
                {
                }
                finally
                {
                    rk.Close();
                }
            }
        }
    }
}
