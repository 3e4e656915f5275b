using System;

namespace CasinoGames
{
    /// <summary>
    /// What the AppDownload screen needs: the latest version and the link of its file.
    /// </summary>
    [Serializable]
    public class UpdateAppParameters
    {
        public string latestVersion;
        public string apkLink;

        public UpdateAppParameters(string m_latestVersion, string m_apkLink)
        {
            latestVersion = m_latestVersion;
            apkLink = m_apkLink;
        }
    }
}
