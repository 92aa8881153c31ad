/*
 * Maps one SPBObject to a diagnostic code, a display color and a Portuguese status message. Each
 * property tests the item in the same priority: expired, near expiration, key name, then
 * inactivity.
 */
using System;
using System.Drawing;

namespace SPBSecConsole
{
    public class CertDiag
    {
        public enum Diagnostic
        {
            NO_INFO = 2,
            EXPIRED = 4,
            NEAR_EXPIRE = 3,
            NORMAL = 5
        }

        /// <summary>
        /// Set once by the constructor and read anew on every property access.
        /// </summary>
        private SPBObject _item;
     
        public CertDiag(SPBObject item)
        {
            _item = item;
        }

        public int Index
        {
            get
            {
                Int32 Retorno = 0;

                // Expiry is tested first, so an expired item gets EXPIRED (4) even when it has a
                // key name.
                if (_item.IsExpired)
                    Retorno = (Int32)Diagnostic.EXPIRED;
                else if ((_item.IsActive) && (_item.IsNearExpiration))
                {
                    Retorno = (int)Diagnostic.NEAR_EXPIRE;
                }
                else if (!String.IsNullOrEmpty(_item.ObjKeyName))
                {
                    Retorno = (Int32)Diagnostic.NORMAL;
                }
                else if (!_item.IsActive)
                    Retorno = 9;
                else
                    Retorno = (int)Diagnostic.NO_INFO;

                // An inactive item with no key name gets 9, which no Diagnostic member has; an
                // active one gets NO_INFO (2).
                return Retorno;
            }
        }

        public Color MessageColor
        {
            get
            {
                Color Retorno;
                // Only expired (red) and active near-expiration (chocolate) differ; every other
                // branch yields blue.
                if (_item.IsExpired)
                    Retorno = Color.Red;
                else if ((_item.IsActive) && (_item.IsNearExpiration))
                    Retorno = Color.Chocolate;
                else if (!String.IsNullOrEmpty(_item.ObjKeyName))
                    Retorno = Color.Blue;
                else if (!_item.IsActive)
                    Retorno = Color.Blue;
                else
                    Retorno = Color.Blue;
                return Retorno;
            }
        }

        public string Message
        {
            get
            {
                String Retorno;
                // Near expiration is not tied to IsActive here, so an inactive near-expiring item
                // gets that message while Index and MessageColor go by its key name.
                if (_item.IsExpired)
                    Retorno = "Certificado expirado.";
                else if (_item.IsNearExpiration)
                    Retorno = "Certificado próximo da data de expiração";
                else if (!String.IsNullOrEmpty(_item.ObjKeyName))
                    Retorno = "Certificado OK. Chave privada associada.";
                else if (!_item.IsActive)
                    Retorno = "Certificado OK porém inativo.";
                else
                    Retorno = "Certificado OK.";

                return Retorno;
            }
        }
    }
}
