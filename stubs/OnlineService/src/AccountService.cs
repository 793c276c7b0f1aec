// Part of the stand-in for the online service (see Program.cs): the accounts under api/v1/Shared/User.
// Sign-in is a plain stand-in: passwords are kept in memory and no mail is sent; a reset token is written
// to the service's log instead.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Linker.Online.Model.Authentication;
using Linker.Online.Model.Shared.User;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using WelmeLio.Core.Identity.Client.Interface;

namespace Linker.OnlineService
{
    /// <summary>
    /// Registers users, signs them in with a token set, refreshes the identity token and resets
    /// passwords; it also tells the other services who calls with a Security-Token.
    /// </summary>
    public class AccountService
    {
        #region Fields

        private const string _strArea = "api/v1/Shared/User";

        private readonly object _objLock = new object();
        private readonly Dictionary<string, UserAccount> _dictUsers = new Dictionary<string, UserAccount>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> _dictRefresh = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _dictReset = new Dictionary<string, string>();
        private readonly TokenIssuer _tokenIssuer;
        private readonly ILogger _logger;

        #endregion

        #region Construction

        public AccountService(TokenIssuer tokenIssuer, ILogger logger)
        {
            _tokenIssuer = tokenIssuer;
            _logger = logger;
        }

        /// <summary>
        /// The routes of 003's UserRepository.
        /// </summary>
        public void Map(WebApplication app)
        {
            app.MapPost($"{_strArea}/Register", (LynxUserIdentification identification) => Register(identification));
            app.MapPost($"{_strArea}/Login", (LynxUserIdentification identification) => Login(identification));
            app.MapGet($"{_strArea}/Refresh/{{token}}", (string token) => Refresh(token));
            app.MapPut($"{_strArea}/ResetRequest/{{email}}", (string email) => ResetRequest(email));
            app.MapPut($"{_strArea}/Reset/{{token}}", (string token, LynxUserUpdate update) => ConfirmReset(token, update));
        }

        #endregion

        #region Routes

        private IResult Register(LynxUserIdentification identification)
        {
            if (string.IsNullOrWhiteSpace(identification?.Email) || string.IsNullOrEmpty(identification.Password))
            {
                return ServiceReply.Error(400, "VALIDATIONFAILED", "E-mail address and password are needed");
            }

            lock (_objLock)
            {
                if (_dictUsers.ContainsKey(identification.Email))
                {
                    return ServiceReply.Error(409, "USEREXISTS", "The e-mail address is registered already");
                }

                _dictUsers.Add(identification.Email, new UserAccount { ID = Guid.NewGuid(), Email = identification.Email, Password = identification.Password });
            }

            return ServiceReply.Empty();
        }

        private IResult Login(LynxUserIdentification identification)
        {
            lock (_objLock)
            {
                if (identification?.Email == null || !_dictUsers.TryGetValue(identification.Email, out UserAccount account))
                {
                    return ServiceReply.Error(401, "USERNOTFOUND", "No user with this e-mail address");
                }

                if (!string.Equals(account.Password, identification.Password))
                {
                    return ServiceReply.Error(401, "ACCESSDENIED", "The password is wrong");
                }

                // The refresh token is hex, so it stands unencoded in the Refresh route.
                string strRefresh = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
                _dictRefresh.Add(strRefresh, account.Email);

                return ServiceReply.Data(new TokenSet { Identity = _tokenIssuer.Issue(account), Refresh = strRefresh });
            }
        }

        /// <summary>
        /// A new identity token; the refresh token stays the same.
        /// </summary>
        private IResult Refresh(string token)
        {
            lock (_objLock)
            {
                if (!_dictRefresh.TryGetValue(token, out string strEmail) || !_dictUsers.TryGetValue(strEmail, out UserAccount account))
                {
                    return ServiceReply.Error(401, "TOKENINVALID", "The refresh token is not known");
                }

                return ServiceReply.Data(new TokenSet { Identity = _tokenIssuer.Issue(account), Refresh = token });
            }
        }

        private IResult ResetRequest(string email)
        {
            string strToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));

            lock (_objLock)
            {
                if (!_dictUsers.ContainsKey(email))
                {
                    return ServiceReply.Error(404, "USERNOTFOUND", "No user with this e-mail address");
                }

                _dictReset[strToken] = email;
            }

            _logger.LogInformation("Password reset token for {Email}: {Token}", email, strToken);

            return ServiceReply.Empty();
        }

        private IResult ConfirmReset(string token, LynxUserUpdate update)
        {
            lock (_objLock)
            {
                if (string.IsNullOrEmpty(update?.Password))
                {
                    return ServiceReply.Error(400, "VALIDATIONFAILED", "A password is needed");
                }

                if (!_dictReset.Remove(token, out string strEmail))
                {
                    return ServiceReply.Error(401, "TOKENINVALID", "The reset token is not known");
                }

                _dictUsers[strEmail].Password = update.Password;
            }

            return ServiceReply.Empty();
        }

        #endregion

        #region Identification

        /// <summary>
        /// Returns null and the caller's account for a valid Security-Token, else the 401 reply.
        /// </summary>
        public IResult Identify(HttpContext context, out UserAccount account)
        {
            account = null;

            string strCode = _tokenIssuer.Check(context.Request.Headers["Security-Token"], out IIdentityContext identity);

            if (strCode != null)
            {
                return ServiceReply.Error(401, strCode, "The identity token is not valid");
            }

            lock (_objLock)
            {
                if (!_dictUsers.TryGetValue(identity.ClaimantCode, out account))
                {
                    return ServiceReply.Error(401, "USERNOTFOUND", "The user of the token is not known");
                }
            }

            return null;
        }

        #endregion
    }
}
