// Part of the stand-in of the Unity engine: SystemInfo. The device id is stable for one data
// folder (a hash of its path), so each stand-in "device" keeps its own id.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Path.GetFullPath(Application.persistentDataPath)));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }
}
