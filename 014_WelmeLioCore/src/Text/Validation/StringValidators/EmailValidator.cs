using System.Net.Mail;

namespace WelmeLio.Core.Text.Validation.StringValidators
{
    /// <summary>
    /// Checks e-mail addresses typed by the user
    /// </summary>
    public class EmailValidator
    {
        #region Methods

        /// <summary>
        /// True when the text is a single e-mail address (name@domain), with no display name
        /// </summary>
        public bool IsValid(string strAddress)
        {
            if (string.IsNullOrWhiteSpace(strAddress))
                return false;
            MailAddress maAddress;
            return MailAddress.TryCreate(strAddress.Trim(), out maAddress)
                && maAddress.Address == strAddress.Trim()
                && maAddress.Host.Length > 0;
        }

        #endregion
    }
}
