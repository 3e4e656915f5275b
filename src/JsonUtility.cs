/*
 * Wraps LitJson's JsonMapper to turn objects into JSON text and back, and reads the server's reply
 * envelope, an object with success, message and data keys. Each envelope reader first checks that
 * the node is an object holding the key. A null node, an array or a missing key therefore gives 0,
 * an empty string or null instead of throwing.
 */
using System;
using System.Globalization;
using LitJson;
using UnityEngine;

namespace CasinoGames
{
    /// <summary>
    /// JSON helpers over LitJson, usable as plain static calls or as extension methods.
    /// </summary>
    public static class JsonUtility
    {
        public static string ParseIntoString(this object data)
        {
            return JsonMapper.ToJson(data);
        }

        /// <summary>
        /// Gives default (null for classes) when the text is empty or does not fit T.
        /// </summary>
        public static T ParseIntoObject<T>(this string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return default(T);
            }
            try
            {
                return JsonMapper.ToObject<T>(data);
            }
            catch (Exception e)
            {
                // Logs the inner exception's message when there is one, otherwise the exception's
                // own.
                Debug.LogError("Cannot parse into " + typeof(T).Name + ": " + (e.InnerException ?? e).Message);
                return default(T);
            }
        }

        public static JsonData ParseIntoJsonObject(this string data)
        {
            // Unlike ParseIntoObject, this has no guard, so exceptions from JsonMapper reach the
            // caller.
            return JsonMapper.ToObject(data);
        }

        public static bool IsSuccess(this JsonData data)
        {
            // Only a value of exactly 1 counts: 1, 1.0 and "1" pass, while 2 or a missing key do
            // not.
            return GetSuccessValue(data) == 1;
        }

        /// <summary>
        /// Table messages carry a success value above 1.
        /// </summary>
        public static bool IsSuccessValueGreaterThanOne(this JsonData data)
        {
            return GetSuccessValue(data) > 1;
        }

        public static JsonData ExtractData(this JsonData data)
        {
            if (HasKey(data, "data"))
            {
                return data["data"];
            }
            return null;
        }

        public static string GetMessage(this JsonData data)
        {
            if (HasKey(data, "message") && data["message"] != null)
            {
                return data["message"].ToString();
            }
            return "";
        }

        private static double GetSuccessValue(JsonData data)
        {
            if (!HasKey(data, "success") || data["success"] == null)
            {
                return 0;
            }
            double value;
            // Parsing the value's text accepts success as a number or as a numeric string, and the
            // invariant culture reads "." as the decimal point on any device locale.
            if (double.TryParse(data["success"].ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return 0;
        }

        private static bool HasKey(JsonData data, string key)
        {
            return data != null && data.IsObject && data.Keys.Contains(key);
        }
    }
}
