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
        [SerializeField] private Text _versionText;
        [SerializeField] private Text _progressText;
        [SerializeField] private Image _progressBar;

        /// <summary>
        /// Set while a download runs and cleared when it ends, so that DownloadApp can stop the
        /// previous download first.
        /// </summary>
        private Coroutine _downloadRoutine;

        /// <summary>
        /// Takes UpdateAppParameters.
        /// </summary>
        public void DownloadApp(object parameters)
        {
            UpdateAppParameters updateParameters = parameters as UpdateAppParameters;
            // Anything other than UpdateAppParameters, null included, casts to null and stops here
            // before any UI changes.
            if (updateParameters == null || string.IsNullOrEmpty(updateParameters.apkLink))
            {
                Debug.LogError("No app link to download");
                return;
            }
            if (_versionText != null)
            {
                _versionText.text = "New version " + updateParameters.latestVersion;
            }
            string url = updateParameters.apkLink;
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
            // Yields once per frame, so the shown progress, from 0 to 1, is updated at frame rate
            // until the request finishes.
            while (!operation.isDone)
            {
                ShowProgress(webRequest.downloadProgress);
                yield return null;
            }

            if (webRequest.result == UnityWebRequest.Result.Success)
            {
                string filePath = Path.Combine(Application.persistentDataPath, GetFileName(url));
                // The download handler holds the full body in memory, and it is written in one
                // call, replacing any file of the same name.
                File.WriteAllBytes(filePath, webRequest.downloadHandler.data);
                ShowProgress(1);
                if (_progressText != null)
                {
                    _progressText.text = "Download complete";
                }
                Application.OpenURL("file://" + filePath);
            }
            else if (_progressText != null)
            {
                _progressText.text = "Download failed: " + webRequest.error;
            }
            webRequest.Dispose();
            _downloadRoutine = null;
        }

        private void ShowProgress(float progress)
        {
            if (_progressText != null)
            {
                // For example, a progress of 0.456 shows as 46%.
                _progressText.text = "Downloading " + Mathf.RoundToInt(progress * 100) + "%";
            }
            if (_progressBar != null)
            {
                _progressBar.fillAmount = progress;
            }
        }

        private static string GetFileName(string url)
        {
            string fileName = Path.GetFileName(new Uri(url).AbsolutePath);
            return string.IsNullOrEmpty(fileName) ? "app.apk" : fileName;
        }
    }
}
