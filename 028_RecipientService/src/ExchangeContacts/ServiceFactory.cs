/*
 * Holds small supporting types for the Exchange recipient service. They are a factory returning
 * ExchangeContactsService for a given auth handler, the UserData credentials passed to
 * ConnectToService, and the trace listener whose captured response headers HandleException
 * inspects.
 */
using System;
using Microsoft.Exchange.WebServices.Data;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Collections;

namespace RecipientService.ExchangeContacts
{    
    public static class ServiceFactory
    {        
        public static IRecipientService Create(IAuthHandler handler)
        {   
            return new ExchangeContactsService(handler);
        }
    }

    public class UserData
    {
        public UserData(String emailAddress, SecureStringOperations.MelveRix password, Uri autodiscoverUrl)
        {
            this.EmailAddress = emailAddress;
            this.Password = password;
            this.AutodiscoverUrl = autodiscoverUrl;
        }

        public String EmailAddress { get; private set; }
        public SecureStringOperations.MelveRix Password { get; private set; }
        /// <summary>
        /// Settable because ConfigureService stores the autodiscovered URL here; null means
        /// autodiscover is still needed.
        /// </summary>
        public Uri AutodiscoverUrl { get; set; }
    }

    public class ServerTraceListenr : ITraceListener
    {
        /// <summary>
        /// Holds only AutodiscoverResponseHttpHeaders and EwsResponseHttpHeaders messages, appended
        /// in arrival order; nothing here clears it.
        /// </summary>
        public ArrayList traceLogs = new ArrayList();
        public void Trace(String traceType, String traceMessage)
        {
            if (traceType == TraceFlags.AutodiscoverResponseHttpHeaders.ToString() || traceType == TraceFlags.EwsResponseHttpHeaders.ToString())
            {
                traceLogs.Add(traceMessage);
            }
        }
    }
}
