/*
 * Wraps a duplex WCF client for a local proxy service so that callers get plain methods, events
 * and status notices instead of a raw channel. A callback object registered in one shared
 * InstanceContext receives server pushes, and OnProxyMessage_ turns them into ProxyMessage,
 * EventMessage, CardInserted, CardRemoved and StatusMessage events, each raised on a pool thread.
 * ConnectToService builds the channel and starts a timer that pings every ten seconds and rebuilds
 * the channel and re-registers the stored workplace whenever the connection is lost. All request
 * methods first check Serviceconnected and then forward to the channel. They differ in failure
 * handling: some log and return an empty value, some return an error result, and some let
 * exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;

using Lanmeria.TIProxyServiceClient.TIProxyService;
using Lanmeria.TIProxyService.Lib;
using Lanmeria.TIProxyService.Lib.XML;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP.Result;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Result;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.EAU.Result;
using Lanmeria.TIProxyService.Lib.DB.Model;
using Lanmeria.TIProxyService.Lib.DB.KIM.Model;
using Serilog;

namespace Lanmeria.TIProxyServiceClient
{
	/// <summary>
	/// Kept hidden from COM even though it is public, so COM clients cannot create or call it.
	/// </summary>
	[ComVisible(false)]
	public class ProxyClient
	{
		/// <summary>
		/// The current channel. It is swapped by InitProxyClient on the timer thread while callers
		/// read it, so it is volatile and every method re-reads it through Serviceconnected before
		/// use.
		/// </summary>
		volatile ProxyClientTransferClient proxyClientTransfer;
		/// <summary>
		/// Holds the callback object for the whole lifetime of the instance. Every rebuilt channel
		/// reuses it, so pushes keep reaching the same handler after a reconnect.
		/// </summary>
		volatile InstanceContext context;
		/// <summary>
		/// Gates InitProxyClient. While it is set, a non-forced call keeps the existing channel.
		/// The ping timer clears it after a successful ping or when the channel is missing or
		/// faulted, so the next init builds a new one.
		/// </summary>
		volatile bool initClientRun;
        /// <summary>
        /// Ping and reconnect timer. It is created once by MakePing, rescheduled by RegisterClient
        /// and stopped by UnRegisterClient.
        /// </summary>
        Timer tmr;
        /// <summary>
        /// Workplace from the last successful registration call. The timer passes it to
        /// RegisterClient after reconnecting; while it is null or empty, that re-registration does
        /// nothing.
        /// </summary>
        string workplaceid;
	      
        /// <summary>
        /// Logger tagged with a Category property so this client's entries can be filtered out of
        /// the shared Serilog output.
        /// </summary>
        private readonly ILogger cLog = Log.ForContext("Category", "TIProxyServiceClient");

        /// <summary>
        /// Raised for every push from the service, before any parsing, with the callback's
        /// arguments passed through unchanged.
        /// </summary>
        public event EventHandler<ProxyMessageEventArgs> ProxyMessage;
        /// <summary>
        /// Carries both debug text from SendDebugMessage and status notices from SendStatusMessage;
        /// subscribers tell them apart by the Type field.
        /// </summary>
        public event EventHandler<StatusMessageEventArgs> StatusMessage;
        /// <summary>
        /// Raised with the parsed Event for each connector push that deserializes.
        /// </summary>
        public event EventHandler<EventMessageArgs> EventMessage;
       
		/// <summary>
		/// Raised only for connector events whose Topic is exactly "CARD/INSERTED"; CardRemoved
		/// likewise for "CARD/REMOVED".
		/// </summary>
		public event EventHandler<CardEventArgs> CardInserted;
        public event EventHandler<CardEventArgs> CardRemoved;

		
        /// <summary>
        /// Builds no channel yet. It only prepares the callback context, so nothing is contacted
        /// until ConnectToService or RegisterClient is called.
        /// </summary>
        public ProxyClient()
        {
            ProxyClientTransferCallbackImpl proxyClientCallbackImplemation = new ProxyClientTransferCallbackImpl();
            // Subscribing before the context is created means no push can arrive at the callback
            // object without a handler attached.
            proxyClientCallbackImplemation.ProxyClientCallback += ProxyClientTransferCallbackImpl_ProxyClientCallback;

            context = new InstanceContext(proxyClientCallbackImplemation);
        }


        private void SendDebugMessage(string debugmessage)
        {
            cLog.Debug("SendDebugMessage {0}", debugmessage);
            if(StatusMessage != null)
            {
                // BeginInvoke runs the handler on a thread pool thread, so the caller is not
                // blocked by subscribers. BeginInvoke requires a delegate with exactly one target,
                // so each attached handler is started on its own.
                foreach (EventHandler<StatusMessageEventArgs> h in StatusMessage.GetInvocationList()) h.BeginInvoke(this, new StatusMessageEventArgs()
                {
                    message = debugmessage,
                    Reason = StatusMessageReason.smrNone,
                    Type = StatusMessageType.smtDebug
                },
                iar =>
                {
                    // The completion callback gets back the single-target delegate that was
                    // started and calls EndInvoke on it. EndInvoke rethrows any exception from the
                    // handler, and the empty catch discards it, so a failing subscriber cannot
                    // disturb this client. Delegate BeginInvoke and Remoting's AsyncResult exist
                    // only on .NET Framework.
                    var evr = (EventHandler<StatusMessageEventArgs>)((System.Runtime.Remoting.Messaging.AsyncResult)iar).AsyncDelegate;
                    try
                    {
                        evr.EndInvoke(iar);
                    }
                    catch { }
                }, null);
            }
        }

        /// <summary>
        /// Same fire-and-forget pattern as SendDebugMessage, but marks the message smtNormal and
        /// passes the caller's reason through, which is how subscribers learn of connection changes
        /// such as smrServiceNotConnected.
        /// </summary>
        private void SendStatusMessage(string statusmessage, StatusMessageReason reason)
        {
            cLog.Debug("SendStatusMessage {0} {1}", reason,statusmessage);
            
            
            if (StatusMessage != null)
            {
                foreach (EventHandler<StatusMessageEventArgs> h in StatusMessage.GetInvocationList()) h.BeginInvoke(this, new StatusMessageEventArgs()
                {
                    message = statusmessage,
                    Reason = reason,
                    Type = StatusMessageType.smtNormal
                },
                iar =>
                {
                    var evr = (EventHandler<StatusMessageEventArgs>)((System.Runtime.Remoting.Messaging.AsyncResult)iar).AsyncDelegate;
                    try
                    {
                        evr.EndInvoke(iar);
                    }
                    catch { }
                }, null);
            }
        }
        

        /// <summary>
        /// Builds a fresh duplex channel on the shared context when initClientRun is clear or
        /// bForce is true. The flag is set before the build, so repeated non-forced calls keep the
        /// channel already in place. The old channel is closed first, and a failed close is ignored
        /// so that a broken channel never blocks its replacement. If building fails, the flag is
        /// cleared again so the next timer tick retries.
        /// </summary>
        void InitProxyClient(bool bForce = false)
        {
            try
            {
                // The single | evaluates both sides but gives the same result as ||. For example,
                // flag set and bForce false gives false, so the existing channel is kept.
                if (!initClientRun | bForce)
                {
                    initClientRun = true;
                    if (proxyClientTransfer != null)
                    {
                        try
                        {
                            proxyClientTransfer.Close();
                        }
                        catch (Exception) { }
                    }
                    proxyClientTransfer = new ProxyClientTransferClient(context);
                }
            }catch (Exception e) 
			{
				SendDebugMessage("Exception: InitProxyClient: " + e.Message+"\r\n" +e.StackTrace);
                initClientRun = false;
            }
        }
        
        /// <summary>
        /// Starts the ping timer only once; later calls leave the existing timer and its schedule
        /// alone. The first tick comes 5 s after creation and the next ones every 10 s. Each tick
        /// runs on a pool thread, so it can overlap a caller's request on the same channel.
        /// </summary>
        void MakePing()
        {
            if (tmr == null)
            {
                tmr = new Timer((stateInfo) =>
                {
                    try
                    {
                        // A Created channel counts as connected, so the first Ping also opens it.
                        if (Serviceconnected())
                        {
                            SendDebugMessage("MakePing");
                            var pingresult = proxyClientTransfer.Ping();
                            SendStatusMessage(pingresult, StatusMessageReason.smrConnectorInitFinished);
                            // A ping that got an answer clears the init gate, so a later loss of
                            // connection lets InitProxyClient rebuild instead of keeping the dead
                            // channel.
                            initClientRun = false;
                        }
                        else
                        {
                            SendDebugMessage("MakePing -> Reconnect ");
                            SendStatusMessage("ServiceNotConnected", StatusMessageReason.smrServiceNotConnected);
                            // Only a missing or Faulted channel clears the gate here. A channel
                            // that is Closed (for example after the Abort in OnProxyMessage_) is
                            // rebuilt only if the gate was already clear, which it is after any
                            // successful ping.
                            if (proxyClientTransfer == null || (proxyClientTransfer != null && proxyClientTransfer.State == CommunicationState.Faulted))
                            {
                                initClientRun = false;
                            }
                            
                            InitProxyClient();
                            // Re-registers the workplace stored by the last registration; while
                            // none is stored, this call registers nothing.
                            RegisterClient(workplaceid);
                        }
                    }
                    catch (Exception e)
                    {
                        SendDebugMessage("Exception: MakePing: " + e.Message + "\r\n" + $"{e.InnerException}");

                        // Any error during ping or reconnect forces a new channel, regardless of
                        // the gate, and then re-registers.
                        InitProxyClient(true);
                        RegisterClient(workplaceid);
                    }

                }, null, 5000, 10000);
            }
        }

        /// <summary>
        /// Runs on the finalizer thread. It closes the channel only when it is Created or Opened,
        /// and swallows errors because an exception escaping a finalizer would end the process.
        /// </summary>
        ~ProxyClient()
        {
            try
            {
                if (Serviceconnected())
                {
                    proxyClientTransfer.Close();
                }
            }catch(Exception) { }
        }




        /// <summary>
        /// Entry point for pushes from the callback object; it only forwards to the overridable
        /// OnProxyMessage_.
        /// </summary>
        private void ProxyClientTransferCallbackImpl_ProxyClientCallback(object sender, ProxyMessageEventArgs e)
        {
            OnProxyMessage_(e);
        }

        /// <summary>
        /// Raises ProxyMessage for the raw push first and then interprets it by type. Every handler
        /// is started on its own pool thread, so subscribers of different events get no ordering
        /// guarantee among themselves. A parse failure or channel error in the second part is only
        /// logged, and ProxyMessage has already been raised by then.
        /// </summary>
        protected virtual void OnProxyMessage_(ProxyMessageEventArgs e)
        {
            
            if (ProxyMessage != null)
            {
                foreach (EventHandler<ProxyMessageEventArgs> h in ProxyMessage.GetInvocationList()) h.BeginInvoke(this, e,
                iar =>
                {
                    var evr = (EventHandler<ProxyMessageEventArgs>)((System.Runtime.Remoting.Messaging.AsyncResult)iar).AsyncDelegate;
                    try
                    {
                        evr.EndInvoke(iar);
                    }
                    catch { }
                }, null);
            }
            try
            {
                Event evnt;
                switch (e.Type)
                {
                    // Connector pushes carry XML that is deserialized into an Event. If it does
                    // not match that type, Deserialize throws, the outer catch logs it, and no
                    // EventMessage or card event is raised.
                    case ProxyMessageEventType.FromConnector:
                        var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Event));
                        using (System.IO.TextReader reader = new System.IO.StringReader(e.Message))
                        {
                            evnt = (Event)serializer.Deserialize(reader);
                            if (EventMessage != null)
                            {
                                foreach (EventHandler<EventMessageArgs> h in EventMessage.GetInvocationList()) h.BeginInvoke(this, new EventMessageArgs(evnt),
                                iar =>
                                {
                                    var evr = (EventHandler<EventMessageArgs>)((System.Runtime.Remoting.Messaging.AsyncResult)iar).AsyncDelegate;
                                    try
                                    {
                                        evr.EndInvoke(iar);
                                    }
                                    catch { }
                                }, null);
                            }
                            // Topic matching is exact and case-sensitive; any other topic reaches
                            // only EventMessage subscribers.
                            switch (evnt.Topic)
                            {
                                case "CARD/INSERTED":
                                    if (CardInserted != null)
                                    {
                                        foreach (EventHandler<CardEventArgs> h in CardInserted.GetInvocationList()) h.BeginInvoke(this, new CardEventArgs(evnt),
                                        iar =>
                                        {
                                            var evr = (EventHandler<CardEventArgs>)((System.Runtime.Remoting.Messaging.AsyncResult)iar).AsyncDelegate;
                                            try
                                            {
                                                evr.EndInvoke(iar);
                                            }
                                            catch { }
                                        }, null);
                                    }
                                    break;
                                case "CARD/REMOVED":
                                    if (CardRemoved != null)
                                    {
                                        foreach (EventHandler<CardEventArgs> h in CardRemoved.GetInvocationList()) h.BeginInvoke(this, new CardEventArgs(evnt),
                                        iar =>
                                        {
                                            var evr = (EventHandler<CardEventArgs>)((System.Runtime.Remoting.Messaging.AsyncResult)iar).AsyncDelegate;
                                            try
                                            {
                                                evr.EndInvoke(iar);
                                            }
                                            catch { }
                                        }, null);
                                    }
                                    break;
                                default:
                                    break;

                            }
                        }
                        break;
                    // Proxy pushes carry an integer reason that is cast directly to
                    // StatusMessageReason and forwarded as a status notice.
                    case ProxyMessageEventType.FromProxy:
                        SendStatusMessage(e.Message, (StatusMessageReason)e.Reason);
                        // On a reconnect request, the client unregisters while the channel is
                        // still Opened and then aborts it. Abort leaves the channel Closed, so
                        // Serviceconnected turns false, and the next timer tick rebuilds the
                        // channel and registers the stored workplace again.
                        if (e.Reason == (int)StatusMessageReason.smrProxyReconnect)
                        {
                            SendDebugMessage("ProxyMessageEventType.FromProxy: Reason -> smrProxyReconnect");

                            if (Serviceconnected())
                            {
                                if (proxyClientTransfer.State == CommunicationState.Opened)
                                    proxyClientTransfer.UnRegisterClient();
                            }
                            proxyClientTransfer.Abort();

                        }
                        break;
                    default:
                        break;

                }
            }
            catch(Exception ex)
            {
                SendDebugMessage("Exception: OnProxyMessage_: " + ex.Message);
            }
        }
        
        /// <summary>
        /// Order matters: the channel exists before the timer's first tick 5 s later. On later
        /// calls InitProxyClient keeps a channel while its gate is set, and MakePing never replaces
        /// the running timer.
        /// </summary>
        public void ConnectToService()
        {
            InitProxyClient();
            MakePing();
        }

        /// <summary>
        /// Shows the pattern most connector methods share: call the service only when
        /// Serviceconnected is true, log any exception as a debug message, and return "". An empty
        /// string therefore means not connected, failed, or an empty reply, and callers cannot tell
        /// these apart.
        /// </summary>
        public string ConnectorStatus()
        {
            try
            {
                if (Serviceconnected())
                {
                    return proxyClientTransfer.Connector_Status();
                }
            }catch(Exception ex)
            {
                SendDebugMessage("Exception: ConnectorStatus: "+ex.Message);
            }
            return "";
        }
        /// <summary>
        /// Unlike the other connector methods, this one has no try block, so channel exceptions
        /// reach the awaiting caller. A default DTO_ConnectorInfo is returned only when not
        /// connected.
        /// </summary>
        public async Task<DTO_ConnectorInfo> ConnectorInfoAsync()
        {

            if (Serviceconnected())
            {
                    var retVal = await proxyClientTransfer.ConnectorInfoAsync();
                    return retVal;
            }
            return new DTO_ConnectorInfo();
        }

        public string ConnectorInit(int flag)
        {
            try
            {
                if (Serviceconnected())
                {
                    return proxyClientTransfer.Connector_Init(flag);
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: ConnectorInit: " + ex.Message);
            }
            return "";
        }
        /// <summary>
        /// Async twin of ConnectorInit. The await sits inside the try, so a faulted service call is
        /// caught and logged the same way and gives "".
        /// </summary>
        public async Task<string> ConnectorInitAsync(int flag)
        {
            try
            {
                if (Serviceconnected())
                {
                    var retval = await proxyClientTransfer.Connector_InitAsync(flag);
                    return retval;
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: ConnectorInit: " + ex.Message);
            }
            return "";
        }
        public string ConnectorCards()
        {
            try
            {
                if (Serviceconnected())
                {
                    return proxyClientTransfer.Connector_Cards();
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: ConnectorCards: " + ex.Message);
            }
            return "";
        }
        public async Task<string> ConnectorCardsAsync()
        {
            try
            {
                if (Serviceconnected())
                {
                    var retval = await proxyClientTransfer.Connector_CardsAsync();
                    return retval;
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: ConnectorCards: " + ex.Message);
            }
            return "";
        }

        /// <summary>
        /// The public name says terminals, but it forwards to the service's Connector_Reader
        /// operation.
        /// </summary>
        public string ConnectorTerminals()
        {
            try
            {
                if (Serviceconnected())
                {
                    return proxyClientTransfer.Connector_Reader();
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: ConnectorTerminals: " + ex.Message);
            }
            return "";
        }
        public async Task<string> ConnectorTerminalsAsync()
        {
            try
            {
                if (Serviceconnected())
                {
                    var retval = await proxyClientTransfer.Connector_ReaderAsync();
                    return retval;
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: ConnectorTerminals: " + ex.Message);
            }
            return "";
        }

        /// <summary>
        /// The caller's dictionary is wrapped as the P member of a transfer object, because the
        /// service contract takes ClientTransferParams rather than a bare dictionary. The same
        /// wrapping is used by every card and PIN method below.
        /// </summary>
        public string ConnectorReadCard(Dictionary<string,string> Params)
        {
            var cParams = new ClientTransferParams();
            cParams.P = Params;

            try
            {
                if (Serviceconnected())
                {
                    var ret= proxyClientTransfer.Connector_ReadCard(cParams);
                    return ret;
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: ConnectorReadCard: " + ex.Message);
            }
            return "";
        }
        public async Task<string> ConnectorReadCardAsync(Dictionary<string,string> Params)
        {
            var cParams = new ClientTransferParams();
            cParams.P = Params;
            try
            {
                if (Serviceconnected())
                {
                    var retval = await proxyClientTransfer.Connector_ReadCardAsync(cParams);
                    return retval;
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: ConnectorReadCard: " + ex.Message);
            }
            return "";
        }

        /// <summary>
        /// Pin-status query using the same wrapping; the keys the service expects are defined on
        /// the service side and are not checked here.
        /// </summary>
        public string ConnectorPinStatus(Dictionary<string,string> Params)
        {
            var cParams = new ClientTransferParams();
            cParams.P = Params;
            
            try
            {
                if (Serviceconnected())
                {
                    return proxyClientTransfer.Connector_CardPinStatus(cParams);
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: ConnectorPinStatus: " + ex.Message);
            }
            return "";
        }
        public async Task<string> ConnectorPinStatusAsync(Dictionary<string,string> Params)
        {
            var cParams = new ClientTransferParams();
            cParams.P = Params;

            try
            {
                if (Serviceconnected())
                {
                    var retval= await proxyClientTransfer.Connector_CardPinStatusAsync(cParams);
                    return retval;
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: ConnectorPinStatus: " + ex.Message);
            }
            return "";
        }
        /// <summary>
        /// Returns the service reply as received; a PIN verification that the service rejects still
        /// arrives as a normal string, and only transport or local errors give "".
        /// </summary>
        public string ConnectorVerifyPin(Dictionary<string,string> Params)
        {
            var cParams = new ClientTransferParams();
            cParams.P = Params;
            try
            {
                if (Serviceconnected())
                {
                    var erg = proxyClientTransfer.Connector_CardVerifyPin(cParams);
                    return erg;
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: ConnectorVerifyPin: " + ex.Message);
            }
            return "";
        }
        public async Task<string> ConnectorVerifyPinAsync(Dictionary<string,string> Params)
        {
            var cParams = new ClientTransferParams();
            cParams.P = Params;

            try
            {
                if (Serviceconnected())
                {
                    var erg=await proxyClientTransfer.Connector_CardVerifyPinAsync(cParams);
                    return erg;
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: ConnectorVerifyPin: " + ex.Message);
            }
            return "";
        }

        /// <summary>
        /// Same pattern as ConnectorVerifyPin, with the same text in the debug message, so the log
        /// line alone does not say which PIN operation failed.
        /// </summary>
        public string ConnectorChangePin(Dictionary<string,string> Params)
        {
            var cParams = new ClientTransferParams();
            cParams.P = Params;
            try
            {
                if (Serviceconnected())
                {
                    var erg = proxyClientTransfer.Connector_CardChangePin(cParams);
                    return erg;
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: ConnectorVerifyPin: " + ex.Message);
            }
            return "";
        }
        public async Task<string> ConnectorChangePinAsync(Dictionary<string,string> Params)
        {
            var cParams = new ClientTransferParams();
            cParams.P = Params;
            try
            {
                if (Serviceconnected())
                {
                    var erg = await proxyClientTransfer.Connector_CardChangePinAsync(cParams);
                    return erg;
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: ConnectorVerifyPin: " + ex.Message);
            }
            return "";
        }

        /// <summary>
        /// Forwards to the unblock operation with the wrapped parameters; it gives "" when
        /// disconnected or on error.
        /// </summary>
        public string ConnectorUnblockPin(Dictionary<string,string> Params)
        {
            var cParams = new ClientTransferParams();
            cParams.P = Params;
            try
            {
                if (Serviceconnected())
                {
                    var erg = proxyClientTransfer.Connector_CardUnblockPin(cParams);
                    return erg;
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: ConnectorUnblockPin: " + ex.Message);
            }
            return "";
        }
        public async Task<string> ConnectorUnblockPinAsync(Dictionary<string,string> Params)
        {
            var cParams = new ClientTransferParams();
            cParams.P = Params;
            try
            {
                if (Serviceconnected())
                {
                    var erg = await proxyClientTransfer.Connector_CardUnblockPinAsync(cParams);
                    return erg;
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: ConnectorUnblockPin: " + ex.Message);
            }
            return "";
        }

        /// <summary>
        /// Async-only wrapper; there is no synchronous variant for the comfort signature
        /// operations. Like the others, it gives "" when disconnected or on error.
        /// </summary>
        public async Task<string> ConnectorEnableComfortSignatureAsync(Dictionary<string,string> Params)
        {
            var cParams = new ClientTransferParams();
            cParams.P = Params;
            try
            {
                if (Serviceconnected())
                {
                    var erg = await proxyClientTransfer.ActivateComfortSignatureAsync(cParams);
                    return erg;
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: ConnectorEnableComfortSignatureAsync: " + ex.Message);
            }
            return "";
        }
        /// <summary>
        /// Forwards to the service's deactivation call with the same parameter wrapping and failure
        /// handling as the enable method.
        /// </summary>
        public async Task<string> ConnectorDisableComfortSignatureAsync(Dictionary<string,string> Params)
        {
            var cParams = new ClientTransferParams();
            cParams.P = Params;
            try
            {
                if (Serviceconnected())
                {
                    var erg = await proxyClientTransfer.DeactivateComfortSignatureAsync(cParams);
                    return erg;
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: ConnectorDisableComfortSignatureAsync: " + ex.Message);
            }
            return "";
        }
        /// <summary>
        /// Queries the comfort signature status through StatusComfortSignatureAsync and returns its
        /// reply string.
        /// </summary>
        public async Task<string> ConnectorSignatureStatusAsync(Dictionary<string,string> Params)
        {
            var cParams = new ClientTransferParams();
            cParams.P = Params;
            try
            {
                if (Serviceconnected())
                {
                    var erg = await proxyClientTransfer.StatusComfortSignatureAsync(cParams);
                    return erg;
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: ConnectorSignatureStatusAsync: " + ex.Message);
            }
            return "";
        }
        /// <summary>
        /// Connects first if needed, which also starts the ping timer, then pauses 100 ms and
        /// checks again. A null or empty workplace skips registration and returns "" even though
        /// the connection may have been set up.
        /// </summary>
        public string RegisterClient(string workplace)
        {
            try
            {                
				if (!Serviceconnected())
                {
                    
					ConnectToService();                    
				}
                Thread.Sleep(100);
                if (Serviceconnected())
				{
					if (!string.IsNullOrEmpty(workplace)) {
						workplaceid = workplace;
						// Pushes the next tick 10 s out. This also restarts a timer stopped by
						// UnRegisterClient, so the stored workplace is pinged and re-registered
						// again afterwards.
						tmr.Change(10000, 10000);
						return proxyClientTransfer.RegisterClient(workplace);
					}
				}
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: RegisterClient: " + ex.Message);
            }
            return "";
        }

        /// <summary>
        /// Same steps as RegisterClient without the 100 ms pause. The workplace and timer reset are
        /// applied before the awaited call, so they stay in effect even if the registration itself
        /// throws.
        /// </summary>
        public async Task<string> RegisterClientAsync(string workplace)
        {
            try
            {
                if (!Serviceconnected())
                {

                    ConnectToService();
                }
                if (Serviceconnected())
                {
                    if (!string.IsNullOrEmpty(workplace))
                    {
                        workplaceid = workplace;
                        tmr.Change(10000, 10000);

                        var retval = await proxyClientTransfer.RegisterClientAsync(workplace);
                        return retval;
                    }
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: RegisterClientAsync: " + ex.Message);
            }
            return "";
        }


		/// <summary>
		/// Returns null rather than an empty object when disconnected or on error, so callers must
		/// null-check the result.
		/// </summary>
		public ProxyVersion GetProxyVersion()
		{
            try
            {
                if (Serviceconnected())
                {
                    return proxyClientTransfer.ProxyVersion();
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: GetProxyVersion: " + ex.Message);
            }
            return null;
		}

        public async Task<ProxyVersion> GetProxyVersionAsync()
        {
            try
            {
                if (Serviceconnected())
                {
                    var retval = await proxyClientTransfer.ProxyVersionAsync();
                    return retval;
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: GetProxyVersionAsync: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Stops the timer first, so no tick can re-register the workplace after unregistering;
        /// workplaceid is kept for a later RegisterClient. The unregister call is sent only to an
        /// Opened channel, since a Created one has never reached the service. Timeouts are ignored
        /// silently, while other errors are logged.
        /// </summary>
        public void UnRegisterClient()
        {
            try
            {
                if(tmr != null) { tmr.Change(-1, -1); }
                
                if (Serviceconnected())
                {
                    if (proxyClientTransfer.State == CommunicationState.Opened)
                        proxyClientTransfer.UnRegisterClient();
                    
                }
            }
            catch (TimeoutException) { }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: UnRegisterClient: " + ex.Message);
            }
        }

        /// <summary>
        /// Async twin of UnRegisterClient with the same timer stop, state check and exception
        /// handling.
        /// </summary>
        public async Task UnRegisterClientAsync()
        {
            try
            {
                if (tmr != null) { tmr.Change(-1, -1); }

                if (Serviceconnected())
                {
                    if (proxyClientTransfer.State == CommunicationState.Opened)
                        await proxyClientTransfer.UnRegisterClientAsync();

                }
            }
            catch (TimeoutException) { }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: UnRegisterClientAsync: " + ex.Message);
            }
        }
        /// <summary>
        /// Counts Created as connected because a WCF client in that state opens itself on its first
        /// call. Closing, Closed and Faulted channels are treated as disconnected.
        /// </summary>
        public bool Serviceconnected()
        {
            return (proxyClientTransfer != null && (proxyClientTransfer.State == CommunicationState.Opened || proxyClientTransfer.State == CommunicationState.Created));
        }
        

        /// <summary>
        /// Full card record for one id. It gives null when disconnected or when the call fails.
        /// </summary>
        public Lanmeria.TIProxyService.Lib.DB.Model.EGKCardData ReadCardData(string vsid)
        {
            try
            {
                if (Serviceconnected())
                {
                    return proxyClientTransfer.ReadCardData(vsid);
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: ReadCardData: " + ex.Message);
            }
            return null;
        }
        public async Task<Lanmeria.TIProxyService.Lib.DB.Model.EGKCardData> ReadCardDataAsync(string vsid)
        {
            try
            {
                if (Serviceconnected())
                {
                    return await proxyClientTransfer.ReadCardDataAsync(vsid);
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: ReadCardData: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Fetches the ids changed since dateTime, then reads each record with PLINQ over the same
        /// channel. Without AsOrdered the array order need not match the id order. A failure on any
        /// id surfaces as an AggregateException, is logged, and makes the whole result null.
        /// </summary>
        public EGKCardData[] FetchCardData(DateTime dateTime)
        {
            try
            {
                if (Serviceconnected())
                {
                    return proxyClientTransfer.FetchCardData(dateTime).AsParallel().Select(x => { return proxyClientTransfer.ReadCardData(x); }).ToArray();
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: FetchCardData: " + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Sequential version: ids are read one after another in list order, so the array follows
        /// the id list. The first failing read aborts everything and gives null.
        /// </summary>
        public async Task<EGKCardData[]> FetchCardDataAsync(DateTime dateTime)
        {
            try
            {
                if (Serviceconnected())
                {
                    List<string> retVal = await proxyClientTransfer.FetchCardDataAsync(dateTime);
                    List<EGKCardData> Data = new List<EGKCardData>();
                    foreach (var item in retVal)
                    {
                        Data.Add(await proxyClientTransfer.ReadCardDataAsync(item));
                    }
                    return Data.ToArray();
                }
            }
            catch (Exception ex)
            {
                SendDebugMessage("Exception: FetchCardDataAsync: " + ex.Message);
            }
            return null;
        }
        /// <summary>
        /// Like the signing and prescription methods below, this one has no try block. Service
        /// exceptions propagate to the caller, and null means only that the service was not
        /// connected.
        /// </summary>
        public async Task<List<EGKCardInfo>>  FetchCardInfoAsync(DateTime dateTime)
        {
            if (Serviceconnected())
            {
                return await proxyClientTransfer.FetchCardInfoAsync(dateTime);
            }
            return null;
        }

        /// <summary>
        /// Despite the missing Async suffix, this awaits the service's async signing call; the card
        /// handle selects the card used to sign.
        /// </summary>
        public async Task<SignFileResult> SignFiles(SignFileParams sfp, string cardhandle)
        {
            if (Serviceconnected())
            {
                return await proxyClientTransfer.SignFilesAsync(sfp,cardhandle);
            }
            return null;
        }

        public async Task<VerifySignFileResult> VerifySignFiles(VerifySignFileParams sfp)
        {
            if (Serviceconnected())
            {
                return await proxyClientTransfer.VerifySignFilesAsync(sfp);
            }
            return null;
        }

        


        /// <summary>
        /// Synchronous call; the ids are turned into a list with ToList, so a null array throws
        /// before anything is sent.
        /// </summary>
        public SendERPResult SignAndSendErp(string[] psids, string sign_cardhandle)
        {
            if (Serviceconnected())
            {
                return proxyClientTransfer.SignAndSendErp(psids.ToList(), sign_cardhandle);
            }
            return null;
        }

        /// <summary>
        /// Returns the service's status string for one id, or null when disconnected; exceptions
        /// are not caught.
        /// </summary>
        public string GetERPStatus(string psid)
        {
            if (Serviceconnected())
            {
                return proxyClientTransfer.GetERPStatus(psid);
            }
            return null;
        }

        /// <summary>
        /// Gives null when not connected; service exceptions reach the caller.
        /// </summary>
        public async Task<string> GetERPbyWPAsync(PrescriptionStatus prescriptionStatus)
        {
            if (Serviceconnected())
            {
                return await proxyClientTransfer.GetERPbyWPAsync(prescriptionStatus);
            }
            return null;

        }
        /// <summary>
        /// Awaits GetERPDataAsync without catching exceptions and returns null when not connected.
        /// </summary>
        public async Task<string> GetERPData(string psid)
        {
            if (Serviceconnected())
            {
                return await proxyClientTransfer.GetERPDataAsync(psid);
            }
            return null;
        }

		#region KIM Functions
		/// <summary>
		/// KIM methods report through status codes instead of empty values. An exception becomes
		/// KIM_E_EXCEPTION with its message, and a disconnected service yields a new result marked
		/// KIM_OK with no data, so KIM_OK alone does not show that the service handled the request.
		/// </summary>
		public NewKimMailResult NewKimMail(DTO_KimMailMessageBase mm)
		{
			try{
				if (Serviceconnected())
				{
					return proxyClientTransfer.NewKimMail(mm);
				}
			}catch(Exception e)
			{
				return new NewKimMailResult{StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_E_EXCEPTION, Status = e.Message};
			}
			NewKimMailResult retval= new NewKimMailResult();
			retval.StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_OK;
			return retval;
	    }
	    /// <summary>
	    /// Same code mapping as NewKimMail: KIM_E_EXCEPTION carries the exception message in
	    /// Status, and a disconnected service gives KIM_OK.
	    /// </summary>
	    public CheckKimAdressResult CheckKimAdress(DTO_KimAddress a)
		{
			try{
				if (Serviceconnected())
				{
					return proxyClientTransfer.CheckKimAdress(a);
				}
			}catch(Exception e)
			{
				return new CheckKimAdressResult{StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_E_EXCEPTION, Status = e.Message};
			}
			var retval= new CheckKimAdressResult();
			retval.StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_OK;
			return retval;
		}

		/// <summary>
		/// Unlike most KIM methods, this one has no try block, so transport exceptions propagate;
		/// disconnected still gives KIM_OK.
		/// </summary>
		public UploadAttachmentResult UploadAttachment(DTO_KimMailAttachmentData ma)
		{
			if (Serviceconnected())
			{
				return proxyClientTransfer.UploadAttachment(ma);
			}
			UploadAttachmentResult retval= new UploadAttachmentResult();
			retval.StatusCode= Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_OK;
			return retval;
		}
    	
	    /// <summary>
	    /// Also without a try block. A disconnected service gives an empty result marked KIM_OK.
	    /// </summary>
	    public DownloadAttachmentResult DownloadAttachment(string AttachmentID)
		{
			if (Serviceconnected())
			{
				return proxyClientTransfer.DownloadAttachment(AttachmentID);
			}
			DownloadAttachmentResult retval = new DownloadAttachmentResult();
			retval.StatusCode= Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_OK;
			return retval;
		}

		/// <summary>
		/// Forwards to GetKimMailbyID. It has no try block, and an empty KIM_OK result is returned
		/// when disconnected.
		/// </summary>
		public GetMailResult GetMailByID(string MailId)
		{
			if (Serviceconnected())
			{
				return proxyClientTransfer.GetKimMailbyID(MailId);
			}
			GetMailResult retval = new GetMailResult();
			retval.StatusCode= Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_OK;
			return retval; 
		}

        /// <summary>
        /// The account methods put the exception message in ExceptionText rather than Status, so
        /// callers must read the field that matches the method.
        /// </summary>
        public KimAccountResult GetKimAccount(string accountid)
		{
			try{
				if (Serviceconnected())
				{
					return proxyClientTransfer.GetKimAccount(accountid);
				}
			}catch(Exception e)
			{
                return new KimAccountResult { ExceptionText = e.Message, StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_E_EXCEPTION };
			}
            var retval= new KimAccountResult();
			retval.StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_OK;
			return retval;
	    }
        /// <summary>
        /// The all flag is passed to the service unchanged; its meaning is decided there.
        /// </summary>
        public KimAccountBaseResult GetKimAccounts(bool all)
        {
            try
            {
                if (Serviceconnected())
                {
                    return proxyClientTransfer.GetKimAccounts(all);
                }
            }
            catch (Exception e)
            {
                return new KimAccountBaseResult { ExceptionText = e.Message, StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_E_EXCEPTION };
            }
            var retval = new KimAccountBaseResult();
            retval.StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_OK;
            return retval;
        }


        /// <summary>
        /// Forwards to the service's NewKimAccount operation, so whether an existing account is
        /// updated or a new one created depends on the service.
        /// </summary>
        public KimAccountBaseResult UpdateKimAccount(DTO_KimAccount account)
        {
            try
            {
                if (Serviceconnected())
                {
                    return proxyClientTransfer.NewKimAccount(account);
                }
            }
            catch (Exception e)
            {
                return new KimAccountBaseResult { ExceptionText = e.Message, StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_E_EXCEPTION };
            }
            var retval = new KimAccountBaseResult();
            retval.StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_OK;
            return retval;
        }

		
        /// <summary>
        /// addwp defaults to false and is passed through unchanged. Exceptions become
        /// KIM_E_EXCEPTION with ExceptionText, and disconnected gives KIM_OK.
        /// </summary>
        public KimAccountBaseResult CheckKimAccount(string kimAdress, string password,bool addwp=false)
        {
            try
            {
                if (Serviceconnected())
                {
                    return proxyClientTransfer.CheckKimAccount(kimAdress, password,addwp);
                }
            }
            catch (Exception e)
            {
                return new KimAccountBaseResult { ExceptionText = e.Message, StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_E_EXCEPTION };
            }
            var retval = new KimAccountBaseResult();
            retval.StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_OK;
            return retval;
        }
		/// <summary>
		/// Removes by account id with the same ExceptionText-based error mapping as the other
		/// account methods.
		/// </summary>
		public KimAccountBaseResult RemoveKimAccount(string accountid)
        {
			
			try{
				if (Serviceconnected())
				{
					return proxyClientTransfer.RemoveKimAccount(accountid);
				}
			}catch(Exception e)
			{
				return new KimAccountBaseResult{ExceptionText= e.Message, StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_E_EXCEPTION};
			}
            var retval= new KimAccountBaseResult();
			retval.StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_OK;
			return retval;

		}

		/// <summary>
		/// Returns the base result type, because the service reports only status for a password
		/// change.
		/// </summary>
		public KimResultBase SetKimAccountPassword(string accountid, string password)
		{
			try{
				if (Serviceconnected())
				{
					return proxyClientTransfer.SetKimAccountPassword(accountid,password);
				}
			}catch(Exception e)
			{
				return new KimResultBase{ExceptionText= e.Message, StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_E_EXCEPTION};
			}
            var retval= new KimResultBase();
			retval.StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_OK;
			return retval;
		}

		/// <summary>
		/// The await is inside the try, so a faulted service task is mapped to KIM_E_EXCEPTION as
		/// well.
		/// </summary>
		public async Task<GetMailResult> FetchMailsAsync(string accountid, Lanmeria.TIProxyService.Lib.DB.KIM.Model.KimMailMessageStatus status)
		{
			try{
				if (Serviceconnected())
				{
					return await proxyClientTransfer.FetchMailsAsync(accountid, status);
				}
			}catch(Exception e)
			{
				return new GetMailResult{ExceptionText= e.Message, StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_E_EXCEPTION};
			}
            var retval= new GetMailResult();
			retval.StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_OK;
			return retval;
	    }
    		/// <summary>
    		/// Synchronous twin of FetchMailsAsync with the same status filter and error mapping.
    		/// </summary>
    		public GetMailResult FetchMails(string accountid, Lanmeria.TIProxyService.Lib.DB.KIM.Model.KimMailMessageStatus status)
		{
			try{
				if (Serviceconnected())
				{
					return proxyClientTransfer.FetchMails(accountid, status);
				}
			}catch(Exception e)
			{
				return new GetMailResult{ExceptionText= e.Message, StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_E_EXCEPTION};
			}
            var retval= new GetMailResult();
			retval.StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_OK;
			return retval;
	    }


    	public LDAPSearchResults LDAPSearch(DTO_LDAPSearch ldapsuche)
		{
			// This blocks the calling thread until the asynchronous search finishes. The search
			// runs on a pool thread, so its continuation does not need the caller's (UI) context
			// that is blocked here. The async method catches its own exceptions, so this normally
			// yields a result object rather than throwing.
			return Task.Run(() => LDAPSearchAsync(ldapsuche)).Result;
		}

    	public async Task<LDAPSearchResults> LDAPSearchAsync(DTO_LDAPSearch ldapsuche)
		{
			try{
				if (Serviceconnected())
				{
					return await proxyClientTransfer.LDAPSearchAsync(ldapsuche);
				}
			}catch(Exception e)
			{
				return new LDAPSearchResults{StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_E_EXCEPTION, Status = e.Message};
			}
			LDAPSearchResults retval = new LDAPSearchResults();
			retval.StatusCode= Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_OK;
			return retval;
	    }


    	/// <summary>
    	/// Blocks on the async service call with Result on the caller's thread. A failure arrives
    	/// as an AggregateException, so e.Message stored in Status is that wrapper's text, while
    	/// the service's own error is in its InnerException.
    	/// </summary>
    	public SendReceiveMailsForAccountResult SendReceiveMailsForAccount(string accountid)
		{
			try{
				if (Serviceconnected())
				{
					return proxyClientTransfer.SendReceiveMailsForAccountAsync(accountid).Result;
				}
			}catch(Exception e)
			{
				return new SendReceiveMailsForAccountResult(){StatusCode= Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_E_EXCEPTION, Status = e.Message};
			}
			var retval= new SendReceiveMailsForAccountResult();
			retval.StatusCode=Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_OK;
			return retval;
		}

		/// <summary>
		/// Awaiting instead of blocking means a failure arrives as the original exception, whose
		/// own message goes into Status.
		/// </summary>
		public async Task<SendReceiveMailsForAccountResult> SendReceiveMailsForAccountAsync(string accountid)
		{
			try{
				if (Serviceconnected())
				{
					return await proxyClientTransfer.SendReceiveMailsForAccountAsync(accountid);
				}
			}catch(Exception e)
			{
				return new SendReceiveMailsForAccountResult(){StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_E_EXCEPTION, Status = e.Message};
			}
			var retval= new SendReceiveMailsForAccountResult();
			retval.StatusCode=Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_OK;
			return retval;
	    }


		/// <summary>
		/// Sets a mail's status by id; errors become KIM_E_EXCEPTION with the message in Status.
		/// </summary>
		public KimResultBase SetMailStatus(string mailId,Lanmeria.TIProxyService.Lib.DB.KIM.Model.KimMailMessageStatus status)
		{
			try{
				if (Serviceconnected())
				{
					return proxyClientTransfer.SetMailStatus(mailId,status);
				}
			}catch(Exception e)
			{
				return new KimResultBase{StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_E_EXCEPTION, Status = e.Message};
			}
			var retval= new KimResultBase();
			retval.StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_OK;
			return retval;
		}

        
		/// <summary>
		/// Deletes by mail id with the same result mapping; disconnected gives KIM_OK without
		/// contacting the service.
		/// </summary>
		public KimResultBase DeleteMail(string mailId)
		{
			try{
				if (Serviceconnected())
				{
					return proxyClientTransfer.DeleteMail(mailId);
				}
			}catch(Exception e)
			{
				return new KimResultBase{StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_E_EXCEPTION, Status = e.Message};
			}
			var retval= new KimResultBase();
			retval.StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_OK;
			return retval;
		}
		
		/// <summary>
		/// Asks the service to send an already stored mail by id; no mail content is passed here.
		/// </summary>
		public KimResultBase SendMail(string mailId)
		{
			try{
				if (Serviceconnected())
				{
					return proxyClientTransfer.SendMail(mailId);
				}
			}catch(Exception e)
			{
				return new KimResultBase{StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_E_EXCEPTION, Status = e.Message};
			}
			var retval= new KimResultBase();
			retval.StatusCode = Lanmeria.TIProxyService.Lib.ENUM.KimStatusCode.KIM_OK;
			return retval;
		}
		#endregion

		/// <summary>
		/// Uses numeric codes instead of the KIM enum: 999 with ExceptionText when the call throws,
		/// and 998 when not connected. The service's result is returned unchanged in every other
		/// case.
		/// </summary>
		public SendEAUResult SendEAU(byte[] eaudata, string sign_cardhandle, string receiverIK)
		{
			try{
				if (Serviceconnected())
				{
					return proxyClientTransfer.SendAndSignEAU(eaudata,sign_cardhandle,receiverIK);
				}
			}catch(Exception e)
			{
				return new SendEAUResult(){StatusCode = 999, ExceptionText = e.Message};
			}
			return new SendEAUResult(){StatusCode = 998};
		}
		/// <summary>
		/// Async twin of SendEAU with the same 999 and 998 codes; the await inside the try also
		/// maps a faulted task to 999.
		/// </summary>
		public async Task<SendEAUResult> SendEAUAsync(byte[] eaudata, string sign_cardhandle, string receiverIK)
		{
			try{
				if (Serviceconnected())
				{
					return await proxyClientTransfer.SendAndSignEAUAsync(eaudata,sign_cardhandle,receiverIK);
				}
			}catch(Exception e)
			{
				return new SendEAUResult(){StatusCode = 999, ExceptionText = e.Message};
			}
			return new SendEAUResult(){StatusCode = 998};
		}
    }
}
