/*
 * Builds descriptions of web requests and carries their results. A RequestParameters object is
 * filled in one of two ways: through its four-argument constructor, or through setters that each
 * return the same instance so calls can be chained. APIRequests then copies it into a flat
 * request. For texture downloads that request uses the stored URL, and for every other method it
 * uses the key's API address followed by the accumulated query text. ResponseData is the type
 * handed to callbacks, holding the server text, error message or texture. APIDetails groups a key
 * with its UnityWebRequest and enumerator.
 */
using System;
using UnityEngine;

namespace CasinoGames
{
    /// <summary>
    /// This class has the basic dynamic parameters (such as the requestKey, requestData, callback, etc) to send for a particular API request call.
    /// </summary>
    [Serializable]
    public class RequestParameters
    {
        /// <summary>
        /// With the parameterless constructor this stays at the enum's first member, Login.
        /// </summary>
        public WebRequestKey webRequestKey;
        public object requestData;
        public Action<ResponseData> callBackMethod;
        public WebRequestMethod webRequestMethod = WebRequestMethod.Post;
        /// <summary>
        /// Default timeout. Texture downloads raise it to 120, both in DownloadImage and in the
        /// four-argument constructor.
        /// </summary>
        public int timeOut = 10;

        /// <summary>
        /// Starts empty rather than null, so AddParam can call Contains and APIRequests can append
        /// it without checks.
        /// </summary>
        public string param = "";
        /// <summary>
        /// APIRequests reads this only for GetTexture requests. For other methods it rebuilds the
        /// address from the key instead.
        /// </summary>
        public string URL = "";

        public RequestParameters()
        {

        }

        public static RequestParameters DownloadImage(string url, Action<ResponseData> m_callBackMethod = null)
        {
            // SetMethodType does not touch the timeout, so the 120 is set explicitly. The key
            // stays Login and requestData stays null.
            return new RequestParameters().SetMethodType(WebRequestMethod.GetTexture).SetURL(url).SetCallBack(m_callBackMethod).SetTimeOutTimer(120);
        }

        public static RequestParameters PostRequest(WebRequestKey m_requestKey, object requestData, Action<ResponseData> m_callBackMethod = null)
        {
            // Going through the constructor presets URL from the key and keeps the timeout at 10.
            return new RequestParameters(m_requestKey, requestData, WebRequestMethod.Post, m_callBackMethod);
        }

        public RequestParameters(WebRequestKey m_requestKey, object m_requestData, WebRequestMethod m_requestMethod, Action<ResponseData> m_callBackMethod = null)
        {
            this.webRequestKey = m_requestKey;
            this.requestData = m_requestData;
            this.webRequestMethod = m_requestMethod;
            // For example, TakeBet gives API_URL + "/api/TakeBet", and ReferralLink gives the
            // sign-up address ending in "referralCode=".
            URL = WebConstants.GetApiUrl(m_requestKey);
            if (m_requestMethod == WebRequestMethod.GetTexture)
            {
                this.timeOut = 120;
            }
            this.callBackMethod = m_callBackMethod;
        }

        public RequestParameters SetURL(string url)
        {
            URL = url;
            return this;
        }

        public RequestParameters SetParam(string paramString)
        {
            // Appends instead of replacing and adds no separator, so the caller supplies any "?"
            // or "&".
            this.param += paramString;
            return this;
        }

        public RequestParameters AddParam(string key, string value)
        {
            // On an empty param, AddParam("id","5") gives "?id=5", and a second call
            // AddParam("page","2") gives "?id=5&page=2". A "?" already added through SetParam also
            // makes the next pair start with "&".
            if (param.Contains("?"))
            {
                param += "&" + key + "=" + value;
            }
            else
            {
                param += "?" + key + "=" + value;
            }
            return this;
        }

        public RequestParameters SetCallBack(Action<ResponseData> callBack)
        {
            this.callBackMethod = callBack;
            return this;
        }

        public RequestParameters SetMethodType(WebRequestMethod method)
        {
            this.webRequestMethod = method;
            return this;
        }

        public RequestParameters SetRequestKey(WebRequestKey key)
        {
            this.webRequestKey = key;
            return this;
        }

        public RequestParameters SetRequestData(object request)
        {
            this.requestData = request;
            return this;
        }

        /// <summary>
        /// Overrides any earlier value, including the 120 set for textures, so the call order
        /// decides which one wins.
        /// </summary>
        public RequestParameters SetTimeOutTimer(int timer)
        {
            this.timeOut = timer;
            return this;
        }
    }

    /// <summary>
    /// This class holds all the basic parameters required to make an API request api call.
    /// </summary>
    [Serializable]
    public class APIRequests
    {
        public object requestData;
        public string url;
        public WebRequestKey requestKey;
        public WebRequestMethod requestMethod;
        public Action<ResponseData> callbackMethod;
        /// <summary>
        /// Neither constructor sets this field, so it starts null.
        /// </summary>
        public UnityEngine.Networking.UnityWebRequest webRequest;

        public APIRequests(RequestParameters requestParameters)
        {
            requestData = requestParameters.requestData;
            requestMethod = requestParameters.webRequestMethod;
            if (requestParameters.webRequestMethod == WebRequestMethod.GetTexture)
            {
                 // The texture path uses the URL as given and ignores param.
                 url = requestParameters.URL;
            }
            else
            {
                 // Key GetSettings with param "?id=5" gives API_URL + "/api/GetSettings?id=5". For
                 // ReferralLink the param text follows "referralCode=" directly.
                 url = WebConstants.GetApiUrl(requestParameters.webRequestKey) + requestParameters.param;
            }
            requestKey = requestParameters.webRequestKey;
            callbackMethod = requestParameters.callBackMethod;
        }

        public APIRequests()
        {
        }
    }

    /// <summary>
    /// This class holds the server api call response
    /// </summary>
    [Serializable]
    public class ResponseData
    {
        /// <summary>
        ///Holds the request key
        /// </summary>
        public WebRequestKey requestKey;

        /// <summary>
        /// The error message if found.
        /// </summary>
        public string errorMessage;

        /// <summary>
        /// The server response.
        /// </summary>
        public string response;

        /// <summary>
        /// If the response was a texture, this is the data returned.
        /// </summary>
        public Texture2D downloadedTexture;

        /// <summary>
        /// Takes the response text before the error message, and downloadedTexture is left null.
        /// </summary>
        public ResponseData(WebRequestKey requestKey, string response, string message)
        {
            this.requestKey = requestKey;
            this.errorMessage = message;
            this.response = response;
        }

        public ResponseData()
        {
        }

        /// <summary>
        /// To determine if a response was returned from the server.
        /// </summary>
        public bool IsResponseFound(out string m_errorMessage)
        {
            // Returns true only when there is no error message and the response is non-empty.
            m_errorMessage = this.errorMessage;

            if(string.IsNullOrEmpty(m_errorMessage) && !string.IsNullOrEmpty(this.response))
            {
                return true;
            }
            else
            {
                // When response is empty and no error was given, the default text is also written
                // back to the field, so later calls return the same message. For example, with
                // response "" and errorMessage null, the method returns false and the message
                // becomes "Server response not found".
                if(string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = "Server response not found";
                    m_errorMessage = errorMessage;
                }
                return false;
            }
        }
    }

    /// <summary>
    ///This enum holds all the server response events. 
    /// </summary>
    [Serializable]
    public enum SocketResponseEvents
    {
        /// <summary>
        /// CONNECT is the enum's zero value and therefore the default.
        /// </summary>
        CONNECT,
        DISCONNECT,
        PLAYER_OBJECT,
        ON_JOININNING_MESSAGE_FOUND,
        ON_BET_RESPONSE_FOUND,
        ON_RECONNECTED,
        LEAVE_TABLE,
        TAKE_BET_RESPONSE,
        UPDATE_EVENT,
        TABLE_MESSAGE,
        LOGIN,
        NULL
    }

    /// <summary>
    /// This class holds all the current api requests being sent to server.
    /// </summary>
    [Serializable]
    public class APIDetails
    {
        public WebRequestKey requestKey;
        public UnityEngine.Networking.UnityWebRequest webRequest;
        /// <summary>
        /// The enumerator is stored next to the request under the same key.
        /// </summary>
        public System.Collections.IEnumerator routine;

        public APIDetails(WebRequestKey requestKey, UnityEngine.Networking.UnityWebRequest webRequest, System.Collections.IEnumerator routine)
        {
            this.requestKey = requestKey;
            this.webRequest = webRequest;
            this.routine = routine;
        }

        public APIDetails()
        {
        }
    }
}
