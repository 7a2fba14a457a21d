/*
 * Sets a temporary enterprise ID through EDPAPIHelper on construction. When the object is disposed
 * or finalized, the ID is reset to null, but only if the set call reported success. Use it in a
 * using block so the reset happens when the scope ends.
 */
using System;
using System.Security.Cryptography;

namespace PIIScanner.WPFUI.Utils
{
    class EDPAutoRestoreTempEnterpriseID : IDisposable
    {
        /// <summary>
        /// Holds the result of the set call. When it is false, disposal leaves the ID untouched.
        /// </summary>
        bool isSetTempEnterpriseId = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            if (isSetTempEnterpriseId)
            {
                EDPAPIHelper.SetTempEnterpriseId(null);
            }
        }
        ~EDPAutoRestoreTempEnterpriseID()
        {
            Dispose(false);
        }

        public EDPAutoRestoreTempEnterpriseID(string tempEnterpriseId)
        {
            isSetTempEnterpriseId = EDPAPIHelper.SetTempEnterpriseId(tempEnterpriseId);
        }


    }
}
