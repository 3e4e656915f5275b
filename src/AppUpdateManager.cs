using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// The AppDownload screen: downloads the new version's file into
    /// Application.persistentDataPath, showing the progress, then opens it.
    /// </summary>
    public class AppUpdateManager : MonoBehaviour
    {
        [SerializeField] Text versionText;
        [SerializeField] Text progressText;
        [SerializeField] Image progressBar;

        private Coroutine _downloadRoutine;

        /// <summary>
        /// Takes UpdateAppParameters. A link starting with "/" is on the API server.
        /// </summary>
        public void DownloadApp(object parameters)
        {
            UpdateAppParameters updateParameters = parameters as UpdateAppParameters;
            if (updateParameters == null || string.IsNullOrEmpty(updateParameters.apkLink))
            {
                Debug.LogError("No app link to download");
                return;
            }
            if (versionText != null)
            {
                versionText.text = "New version " + updateParameters.latestVersion;
            }
            string url = updateParameters.apkLink;
            if (url.StartsWith("/"))
            {
                url = WebConstants.API_URL + url;
            }
            if (_downloadRoutine != null)
            {
                StopCoroutine(_downloadRoutine);
            }
            _downloadRoutine = StartCoroutine(Download(url));
        }

        private IEnumerator Download(string url)
        {
            ShowProgress(0);
            UnityWebRequest webRequest = UnityWebRequest.Get(url);
            UnityWebRequestAsyncOperation operation = webRequest.SendWebRequest();
            while (!operation.isDone)
            {
                ShowProgress(webRequest.downloadProgress);
                yield return null;
            }

            if (webRequest.result == UnityWebRequest.Result.Success)
            {
                string filePath = Path.Combine(Application.persistentDataPath, GetFileName(url));
                File.WriteAllBytes(filePath, webRequest.downloadHandler.data);
                ShowProgress(1);
                if (progressText != null)
                {
                    progressText.text = "Download complete";
                }
                Application.OpenURL("file://" + filePath);
            }
            else if (progressText != null)
            {
                progressText.text = "Download failed: " + webRequest.error;
            }
            webRequest.Dispose();
            _downloadRoutine = null;
        }

        private void ShowProgress(float progress)
        {
            if (progressText != null)
            {
                progressText.text = "Downloading " + Mathf.RoundToInt(progress * 100) + "%";
            }
            if (progressBar != null)
            {
                progressBar.fillAmount = progress;
            }
        }

        private static string GetFileName(string url)
        {
            string fileName = Path.GetFileName(new Uri(url).AbsolutePath);
            return string.IsNullOrEmpty(fileName) ? "app.apk" : fileName;
        }
    }
}
