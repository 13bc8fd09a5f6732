// Stands in for the Facebook SDK for Unity (Facebook.Unity): the delegates, HttpMethod and the result interfaces with the stand-in's result class.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        DELETE
    }

    public interface IResult
    {
        /// <summary>Null on success.</summary>
        string Error { get; }

        bool Cancelled { get; }

        string RawResult { get; }

        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
        /// <summary>The picture, for a picture query; else null.</summary>
        Texture2D Texture { get; }
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface IAppInviteResult : IResult
    {
    }

    public interface IAppLinkResult : IResult
    {
    }

    /// <summary>One answer of the stand-in SDK; it serves as every result type.</summary>
    internal class FacebookResult : ILoginResult, IGraphResult, IShareResult, IAppRequestResult, IAppInviteResult, IAppLinkResult
    {
        internal FacebookResult(string rawResult, IDictionary<string, object> resultDictionary)
        {
            RawResult = rawResult;
            ResultDictionary = resultDictionary ?? new Dictionary<string, object>();
        }

        internal static FacebookResult Failure(string error)
        {
            FacebookResult result = new FacebookResult(string.Empty, null);
            result.Error = error;
            return result;
        }

        public string Error { get; private set; }

        public bool Cancelled { get; private set; }

        public string RawResult { get; private set; }

        public IDictionary<string, object> ResultDictionary { get; private set; }

        public Texture2D Texture { get; internal set; }

        public string PostId { get; internal set; }
    }
}
