/*
 * Every result kind extends IResult, which carries the error text, cancel flag, raw result and
 * parsed dictionary; each derived interface adds one or a few typed fields on top.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }

        IDictionary<string, object> ResultDictionary { get; }

        string RawResult { get; }

        bool Cancelled { get; }
    }

    internal interface IInternalResult : IResult
    {
        string CallbackId { get; }
    }

    /// <summary>
    /// This declares its own AccessToken, as ILoginResult does, but neither interface extends the
    /// other, so an ILoginResult is not an IAccessTokenRefreshResult.
    /// </summary>
    public interface IAccessTokenRefreshResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IAppLinkResult : IResult
    {
        string Url { get; }

        string TargetUrl { get; }

        string Ref { get; }

        IDictionary<string, object> Extras { get; }
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }

        IEnumerable<string> To { get; }
    }

    /// <summary>
    /// This is the only interface here that uses a UnityEngine type, Texture2D, which is why
    /// UnityEngine is imported.
    /// </summary>
    public interface IGraphResult : IResult
    {
        IList<object> ResultList { get; }

        Texture2D Texture { get; }
    }

    public interface IGroupCreateResult : IResult
    {
        string GroupId { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IPayResult : IResult
    {
        long ErrorCode { get; }
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }
}
