/*
 * Reads and writes RSA keys in the RSAKeyValue XML form, where each key parameter is a base64
 * element. FromXMLString fills RSAParameters from the child elements and imports them. ToXMLString
 * exports parameters and formats the same element names, so its output can be read back by
 * FromXMLString.
 */
using System;
using System.Security.Cryptography;
using System.Xml;

namespace WelmeLio.Core.Identity.Client.Extensions
{
    public static class RSACryptoServiceProviderExtensions
    {
        public static void FromXMLString(this RSACryptoServiceProvider rsa, String xmlString)
        {
            RSAParameters parameters = new RSAParameters();

            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver keeps external references in the XML from being fetched while it is
            // parsed.
            xmlDoc.XmlResolver = null;

            xmlDoc.LoadXml(xmlString);

            // The root name is compared exactly; any other root throws.
            if (xmlDoc.DocumentElement.Name.Equals("RSAKeyValue"))
            {
                foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
                {
                    // Unknown child elements are ignored. Elements that are absent leave their
                    // parameter null, and ImportParameters decides whether that is acceptable.
                    switch (node.Name)
                    {
                        case "Modulus": parameters.Modulus = Convert.FromBase64String(node.InnerText); break;
                        case "Exponent": parameters.Exponent = Convert.FromBase64String(node.InnerText); break;
                        case "P": parameters.P = Convert.FromBase64String(node.InnerText); break;
                        case "Q": parameters.Q = Convert.FromBase64String(node.InnerText); break;
                        case "DP": parameters.DP = Convert.FromBase64String(node.InnerText); break;
                        case "DQ": parameters.DQ = Convert.FromBase64String(node.InnerText); break;
                        case "InverseQ": parameters.InverseQ = Convert.FromBase64String(node.InnerText); break;
                        case "D": parameters.D = Convert.FromBase64String(node.InnerText); break;
                    }
                }
            }
            else
            {
                throw new Exception("Invalid XML RSA key.");
            }

            rsa.ImportParameters(parameters);
        }

        public static String ToXMLString(this RSACryptoServiceProvider rsa, Boolean includePrivateParameters)
        {
            // Asking for private parameters from a key that lacks them makes ExportParameters
            // throw CryptographicException.
            RSAParameters parameters = rsa.ExportParameters(includePrivateParameters);

            // The public form contains only Modulus and Exponent, which is what signature
            // verification needs.
            return includePrivateParameters
              ? String.Format("<RSAKeyValue><Modulus>{0}</Modulus><Exponent>{1}</Exponent><P>{2}</P><Q>{3}</Q><DP>{4}</DP><DQ>{5}</DQ><InverseQ>{6}</InverseQ><D>{7}</D></RSAKeyValue>",
                  Convert.ToBase64String(parameters.Modulus), Convert.ToBase64String(parameters.Exponent), Convert.ToBase64String(parameters.P), Convert.ToBase64String(parameters.Q),
                  Convert.ToBase64String(parameters.DP), Convert.ToBase64String(parameters.DQ), Convert.ToBase64String(parameters.InverseQ), Convert.ToBase64String(parameters.D))
              : String.Format("<RSAKeyValue><Modulus>{0}</Modulus><Exponent>{1}</Exponent></RSAKeyValue>",
                  Convert.ToBase64String(parameters.Modulus), Convert.ToBase64String(parameters.Exponent));
        }
    }
}
