using System;
using System.IO;

namespace TorlaVex.AppCommon.Helpers.Impls
{
    public class FlagHelper : IFlagHelper
    {
        public string FlagDirectory => Path.Combine(AppInfo.Current.UserConfigDirectory, "flags");

        public bool SetFlag(string name)
        {
            try
            {
                Directory.CreateDirectory(FlagDirectory);
                string flagFile = Path.Combine(FlagDirectory, name);
                File.WriteAllText(flagFile, name);
                return true;
            }
            catch
            { }
            return false;
        }

        public bool RemoveFlag(string name)
        {
            try
            {
                Directory.CreateDirectory(FlagDirectory);
                string flagFile = Path.Combine(FlagDirectory, name);
                File.Delete(flagFile);
                return true;
            }
            catch
            { }
            return false;
        }

        public bool HasFlag(string name)
        {
            try
            {
                Directory.CreateDirectory(FlagDirectory);
                string flagFile = Path.Combine(FlagDirectory, name);
                if (File.Exists(flagFile))
                {
                    string info = File.ReadAllText(flagFile);
                    return string.Equals(info, name);
                }
                return false;
            }
            catch
            { }
            return false;
        }
    }
}
