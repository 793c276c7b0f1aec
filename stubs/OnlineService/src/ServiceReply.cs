// Part of the stand-in for the online service (see Program.cs): the {Data} and {Errors} envelopes of 013.
using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using WelmeLio.Core.REST.Shared.Model;

namespace Linker.OnlineService
{
    /// <summary>
    /// Replies in the envelopes that 012 decodes: {Data} on success, {Errors} with a status that
    /// 012 maps to its exceptions.
    /// </summary>
    public static class ServiceReply
    {
        #region Replies

        /// <summary>
        /// Success with data.
        /// </summary>
        public static IResult Data<T>(T value)
        {
            return Results.Json(new ResponseData<T>(value));
        }

        /// <summary>
        /// Success without data.
        /// </summary>
        public static IResult Empty()
        {
            return Results.Json(new ResponseEmpty());
        }

        /// <summary>
        /// An error with the code the clients react to; AdditionalData is always sent, as the
        /// client's error formatter reads it.
        /// </summary>
        public static IResult Error(int status, string code, string detail)
        {
            ErrorEntry entry = new ErrorEntry
            {
                Status = status,
                Code = code,
                Detail = detail,
                AdditionalData = new Dictionary<string, object>()
            };

            return Results.Json(new ResponseError(entry), statusCode: status);
        }

        #endregion
    }
}
