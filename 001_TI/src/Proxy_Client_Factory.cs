using Serilog;
using System;

namespace TI
{
	/// <summary>
	/// This class is used to Register the proxy client for the application.
	/// </summary>
	internal sealed class ProxyClientFactory
    {
        /// <summary>
        /// Stays null until the first ConnectProxy call, so CurrentClient returns null before that.
        /// </summary>
        Lanmeria.TIProxyServiceClient.ProxyClient currentclient = null;
        private string _workplace = null;
        private ProxyClientFactory() { }
        public static ProxyClientFactory Instance
        {
            get
            {
                return instance;
            }
        }
        /// <summary>
        /// Built once when the type initializes; the constructor is private, so this is the only
        /// instance.
        /// </summary>
        private static readonly ProxyClientFactory instance = new ProxyClientFactory();

        /// <summary>
        /// Creates a new proxy client if none exists or the workplace has changed
        /// </summary>
        /// <returns>1 if a new client was created</returns>
        public int ConnectProxy(string workplace)
        {
            bool RegisterNeed = false;
            int iReturn = 0;
            
            // A client is only replaced when the workplace string differs, so calling again with
            // the same workplace keeps the existing client and returns 0.
            if (currentclient != null)
            {
                if (_workplace != workplace)
                {
                    //UnRegisterClient only if workplace is different to current; to avoid external call of UnRegister
                    currentclient.UnRegisterClient();
                    RegisterNeed = true;
                }
            }
            else
                RegisterNeed = true;

            if (RegisterNeed)
            {
                // The workplace is stored before the new client is created, so the next call
                // compares against the workplace of the current client.
                _workplace = workplace;

                Log.Information("ConnectProxy: RegisterNeed");
                Log.Information("ConnectProxy: new ProxyClient()");
                currentclient = new Lanmeria.TIProxyServiceClient.ProxyClient();
                iReturn = 1;
            }
            // Returns 0 when the existing client was kept, 1 when a new one was created.
            return iReturn;
        }
        public Lanmeria.TIProxyServiceClient.ProxyClient CurrentClient
        {
            get { return currentclient; }
        }
    }

    /// <summary>
    /// Handles the result "TI-object" from the API.
    /// 
    /// C# reference; JsonConvert.DeserializeObject
    /// https://newtonsoft.com/json/help/html/ConvertingJSONandXML.htm
    /// </summary>

	public class ResultValue
    {
        public bool valid;
        public string ValueResultType;
        public Value value;
        public Error error;
        
        //Factory to get an instance from JSON string
        public static ResultValue ResultValueFromString(string json)
        {
            try
            {
                ResultValue obj = Newtonsoft.Json.JsonConvert.DeserializeObject<ResultValue>(json);

                // FaultMessage is only filled from FaultEx when valid is false and value.Error is
                // set; a top-level error is not touched unless value.Error is present too.
                if (!obj.valid && obj.value != null && obj.value.Error !=null)
                {
                    if (string.IsNullOrEmpty(obj.value.Error.FaultMessage) && obj.value.Error.FaultEx != null)
                    {
                        obj.value.Error.FaultMessage = obj.value.Error.FaultEx.Message;
                    }

                    if (obj.error != null)
                    {
                        if (string.IsNullOrEmpty(obj.error.FaultMessage) && obj.error.FaultEx != null)
                        {
                            obj.error.FaultMessage = obj.error.FaultEx.Message;
                        }
                    }

                }

                return obj;
            }
            catch (Exception) { };

            return null;
        }

        public class Error
        {
            public Lanmeria.TIProxyService.Lib.FaultEx FaultEx;
            public string        FaultMessage;
        }

        public class Value
        {
            public dynamic Result;
            public bool    Valid;
            public Error   Error;
        }
    }
}
