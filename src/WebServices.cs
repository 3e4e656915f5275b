using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace CasinoGames
{
    /// <summary>
    /// Sends the API requests with UnityWebRequest, each in its own coroutine, and hands the
    /// ResponseData to the request's callback on the frame thread.
    /// </summary>
    public class WebServices : MonoBehaviour
    {
        public static WebServices instance;

        private void Awake()
        {
            instance = this;
        }

        public void SendWebRequest(RequestParameters requestParameters)
        {
            APIRequests request = new APIRequests(requestParameters);
            request.webRequest = CreateWebRequest(request);
            request.webRequest.timeout = requestParameters.timeOut;
            StartCoroutine(WaitForResponse(request));
        }

        /// <summary>
        /// JSON POST (the caller's JSON text as the body), form POST (a WWWForm),
        /// or texture GET. Once logged in every request carries "Authorization: token".
        /// </summary>
        private UnityWebRequest CreateWebRequest(APIRequests request)
        {
            UnityWebRequest webRequest;
            if (request.requestMethod == WebRequestMethod.GetTexture)
            {
                webRequest = UnityWebRequestTexture.GetTexture(request.url);
            }
            else if (request.requestMethod == WebRequestMethod.PostWithFormData)
            {
                webRequest = UnityWebRequest.Post(request.url, (WWWForm)request.requestData);
            }
            else
            {
                webRequest = new UnityWebRequest(request.url, "POST");
                webRequest.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes((string)request.requestData));
                webRequest.downloadHandler = new DownloadHandlerBuffer();
                webRequest.SetRequestHeader("Content-Type", "application/json");
            }

            string token = PlayerDataManager.GetPlayerData().token;
            if (PlayerDataManager.IS_LOGED_IN && !string.IsNullOrEmpty(token))
            {
                webRequest.SetRequestHeader("Authorization", token);
            }
            return webRequest;
        }

        /// <summary>
        /// A failed request gives ResponseData whose errorMessage tells why (with the server's
        /// text, if any, as response).
        /// </summary>
        private IEnumerator WaitForResponse(APIRequests request)
        {
            UnityWebRequest webRequest = request.webRequest;
            yield return webRequest.SendWebRequest();

            ResponseData responseData = new ResponseData();
            responseData.requestKey = request.requestKey;
            // Never null: some callers read response.Length before checking the error.
            responseData.response = "";
            if (webRequest.result == UnityWebRequest.Result.Success)
            {
                if (request.requestMethod == WebRequestMethod.GetTexture)
                {
                    responseData.downloadedTexture = DownloadHandlerTexture.GetContent(webRequest);
                }
                else
                {
                    responseData.response = webRequest.downloadHandler.text ?? "";
                }
            }
            else
            {
                responseData.errorMessage = string.IsNullOrEmpty(webRequest.error) ? "Request failed" : webRequest.error;
                if (request.requestMethod != WebRequestMethod.GetTexture && webRequest.downloadHandler != null)
                {
                    responseData.response = webRequest.downloadHandler.text ?? "";
                }
            }
            webRequest.Dispose();

            request.callbackMethod?.Invoke(responseData);
        }
    }
}
