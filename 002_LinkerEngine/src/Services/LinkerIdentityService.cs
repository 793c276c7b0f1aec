/*
 * Keeps the signed-in user's name, token pair and decoded identity context, and persists the name
 * and the encrypted refresh token in user settings. On the first access through State, UserName or
 * Token, CheckLoadUserIdentity restores the name and refresh token from settings but leaves the
 * identity token null. Setting Token decodes the identity token outside the lock, then either
 * adopts the tokens, taking the user name from the context, or empties the token pair, and saves
 * in both cases. Every field access happens under _syncObject. The IScopeApplication hooks do
 * nothing.
 */
using System;
using WelmeLio.Core.Architecture.Interface;
using Linker.Online.Model.Authentication;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Encrypt;
using Linker.Engine.Constant;
using WelmeLio.Core.Identity.Client.Extensions;

namespace Linker.Engine.Services
{
   public class LinkerIdentityService :
      ILinkerIdentityService,
      IScopeApplication

   {
      #region Property declarations...

      private object _syncObject = new object();

      private string _strUserName;
      private TokenSet _tokenSet;
      private WelmeLio.Core.Identity.Client.Interface.IIdentityContext _identityContext;

      #endregion Property declarations...

      #region Constructors...

      #endregion Constructors...

      #region Proeprty overides...

      /// <summary>
      /// Checked in order: Authenticated needs both tokens and a context; NeedRefresh needs a
      /// refresh token without an identity token, which is the state right after a restart that
      /// restores a refresh token; NeedLogin needs no tokens and no user name. Anything else, such
      /// as no tokens but a stored name, is NoUser.
      /// </summary>
      public IdentityState State
      {
         get
         {
            lock (_syncObject)
            {
               this.CheckLoadUserIdentity();

               if ((string.IsNullOrEmpty(_tokenSet?.Refresh) == false) &&
                  (string.IsNullOrEmpty(_tokenSet?.Identity) == false) &&
                  (_identityContext != null))
               {
                  return IdentityState.Authenticated;
               }

               if ((string.IsNullOrEmpty(_tokenSet?.Refresh) == false) &&
                  (string.IsNullOrEmpty(_tokenSet?.Identity) == true))
               {
                  return IdentityState.NeedRefresh;
               }

               if ((string.IsNullOrEmpty(_tokenSet?.Refresh) == true) &&
                  (string.IsNullOrEmpty(_tokenSet?.Identity) == true) &&
                  (string.IsNullOrEmpty(_strUserName) == true))
               {
                  return IdentityState.NeedLogin;
               }

               return IdentityState.NoUser;
            }
         }
      }

      public string UserName
      {
         get
         {
            lock (_syncObject)
            {
               this.CheckLoadUserIdentity();
               return _strUserName;
            }
         }
      }

      /// <summary>
      /// Returns a copy so callers cannot change the stored pair; the load beforehand guarantees
      /// _tokenSet is non-null.
      /// </summary>
      public TokenSet Token
      {
         get
         {
            lock (_syncObject)
            {
               this.CheckLoadUserIdentity();
               return new TokenSet()
               {
                  Identity = _tokenSet.Identity,
                  Refresh = _tokenSet.Refresh
               };
            }
         }
         set
         {
            string strUserName = null;
            string strRefreshToken = null;
            string strIdentityToken = null;
            WelmeLio.Core.Identity.Client.Interface.IIdentityContext identityContext = null;
            
            strRefreshToken = value?.Refresh;
            strIdentityToken = value?.Identity;
            try
            {
               // Decoding happens outside the lock; a null token set leaves the stored tokens and
               // user unchanged, and a set with an empty or undecodable identity token, as the main
               // window hands on after a logout, signs the user out.
               if (string.IsNullOrEmpty(strIdentityToken) == false)
               {
                  identityContext = strIdentityToken.DeTokenize();
               }
            }
            catch
            {
               // Ignore identity errors...
            }
            // On a successful decode, the tokens, the context and the user name (from
            // ClaimantCode) are replaced together and persisted.
            if (identityContext != null)
            {
               lock (_syncObject)
               {
                  _tokenSet = new TokenSet()
                  {
                     Identity = strIdentityToken,
                     Refresh = strRefreshToken
                  };
                  _identityContext = identityContext;
                  _strUserName = identityContext.ClaimantCode;
                  this.SaveUserIdentity();
               }
            }
            else if (value != null)
            {
               // Loading first keeps the user name stored in settings while the tokens are
               // emptied, so State then reports NoUser when a name is stored. The refresh token
               // passed in is not kept on this branch.
               lock (_syncObject)
               {
                  this.CheckLoadUserIdentity();
                  _tokenSet = new TokenSet();
                  _identityContext = null;
                  this.SaveUserIdentity();
               }
            }
         }
      }

      /// <summary>
      /// Does not load from settings, so this stays null until a Token assignment decodes
      /// successfully.
      /// </summary>
      public WelmeLio.Core.Identity.Client.Interface.IIdentityContext Identity
      {
         get
         {
            lock (_syncObject)
            {
               return _identityContext;
            }
         }
      }

      /// <summary>
      /// Also skips the load, so this returns null before any load or assignment.
      /// </summary>
      public string IdentityToken
      {
         get
         {
            lock (_syncObject)
            {
               return _tokenSet?.Identity;
            }
         }
      }

      #endregion Proeprty overides...

      #region IScopeApplication implementations...

      void IScopeApplication.InitialiseApplication()
      {
      }

      void IScopeApplication.StartApplication()
      {
      }

      void IScopeApplication.CloseApplication(Exception expError)
      {
      }

      #endregion IScopeApplication implementations...

      #region Methods...

      /// <summary>
      /// A null _tokenSet is the "not loaded" flag. Callers hold _syncObject while calling this.
      /// Only the refresh token is restored, so after startup State is at best NeedRefresh.
      /// </summary>
      private void CheckLoadUserIdentity()
      {
         if (_tokenSet == null)
         {
            IAppFacilitiesService applicationFacilities =
               ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();

            _strUserName = applicationFacilities.UserSettings.GetValue
               ("Sync/UserName", string.Empty);
            string strRefreshToken = PasswordHelper.DecryptString
               (applicationFacilities.UserSettings.GetValue("Sync/RefreshToken", string.Empty));

            _tokenSet = new TokenSet()
            {
               Identity = null,
               Refresh = strRefreshToken
            };
         }
      }

      /// <summary>
      /// Does nothing before a token set exists; otherwise it writes the name as is and the refresh
      /// token through PasswordHelper.EncryptString.
      /// </summary>
      private void SaveUserIdentity()
      {
         if (_tokenSet == null)
         {
            return;
         }
         IAppFacilitiesService applicationFacilities =
            ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();

         applicationFacilities.UserSettings.SetValue("Sync/UserName", _strUserName);
         applicationFacilities.UserSettings.SetValue("Sync/RefreshToken", 
            PasswordHelper.EncryptString(_tokenSet?.Refresh));
      }

      #endregion Methods...
   }
}
