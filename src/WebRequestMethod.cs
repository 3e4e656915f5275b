using System;

namespace CasinoGames
{
    /// <summary>
    /// How WebServices sends a request: a JSON POST, a multipart form POST (a WWWForm), or a GET
    /// that downloads a texture.
    /// </summary>
    [Serializable]
    public enum WebRequestMethod
    {
        Post,
        PostWithFormData,
        GetTexture
    }
}
