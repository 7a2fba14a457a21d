/*
 * Base service that logs in to an XMPP server and sends chat messages. Connect first runs the
 * subclass's LoginSilent, then builds the stage chain XmppStream, StartTLS, the subclass's SASL
 * stage, Bind and Roster. It completes once Roster does, storing the JID and contact list.
 * TestConnect runs the chain only through Bind and then ends the stream. SendMessage and
 * DisConnect write straight to the stream left by the chain, so a connection must have finished
 * first.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Microsoft.Win32;
using IMService.Proxy;
namespace IMService.XMPP
{
    internal abstract class XmppService
    {
        protected XmppConfig _xmppConfig;
        protected IXmppStream _xmppStream;
        protected JID _jid;
        /// <summary>
        /// Pause in milliseconds after each send, read from the registry with 200 as the default.
        /// </summary>
        protected int _sendInterval;
        public List<IFriend> _friendList;
        protected abstract Task LoginSilent();

        protected abstract IXmppStream SASL(IXmppStream xmppStream, CancellationToken cancellationToken);

        public XmppService(string regPath)
        {
            _sendInterval = SendIntervalTime(regPath);
        }

        public XmppService(XmppConfig config,string regPath) : this(regPath)
        {
            _xmppConfig = config;
        }

        public XmppConfig XmppConfig
        {
            get
            {
                return _xmppConfig;
            }
            set
            {
                _xmppConfig = value;
            }
        }

        public Task Connect()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                LoginSilent().ContinueWithTCS(tcs, () =>
                {
                    // Connect uses a token that never cancels, so the stages run until they finish
                    // or fail.
                    CancellationToken cancelToken = CancellationToken.None;
                    try
                    {
                        _xmppStream = new XmppStream(_xmppConfig, cancelToken);

                        StartTLS tls = new StartTLS(_xmppStream, cancelToken);
                        IXmppStream sasl = SASL(tls, cancelToken);
                        Bind bind = new Bind(sasl, cancelToken);
                        Roster roster = new Roster(bind, this, cancelToken);
                        // A failure in any stage reaches Roster's task through the chain of
                        // continuations and goes to HandleExceptions, which subclasses may
                        // override.
                        roster.ConnectTask.ContinueWithExceptionHandlerTCS(tcs, () =>
                        {
                            _jid = bind.JID;
                            _friendList = roster.FriendList;
                            tcs.TrySetResult();
                        },HandleExceptions);
                    }
                    catch (AggregateException e)
                    {
                        HandleExceptions(tcs,e);
                    }
                });
            });
        }

        protected Task TestConnect(CancellationToken cancellationToken)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                _xmppStream = new XmppStream(_xmppConfig, cancellationToken);
                StartTLS tls = new StartTLS(_xmppStream, cancellationToken);
                Bind bind = new Bind(SASL(tls, cancellationToken), cancellationToken);

                bind.ConnectTask.ContinueWithTCS(tcs, () =>
                {
                    // The stream is ended right after binding, and no roster is fetched.
                    _xmppStream.Stream.Write("</stream>", cancellationToken);
                    tcs.TrySetResult();
                });
            });
        }

        public Task DisConnect()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                _xmppStream.Stream.WriteAsync("</stream>", CancellationToken.None).ContinueWithTCS(tcs, () =>
                {
                    _xmppStream.Close();
                    tcs.TrySetResult();
                });
            });
        }

        public List<IFriend> FriendList
        {
            get
            {
                return _friendList;
            }
        }

        public int GetMaximumMessageLength()
        {
            return 140;
        }

        public string MakeMessageText(string message, string filename, string uri)
        {
            // E.g. ("hi", "a.txt", "u") gives "hi | a.txt | u".
            return message + " | " + filename + " | " + uri;
        }

        public Task SendMessage(IFriend friend, string message)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                // Any ]]> in the text is split across two CDATA sections, so the body stays
                // literal text: a]]>b becomes <![CDATA[a]]]]><![CDATA[>b]]>.
                message = message.Replace("]]>", "]]]]><![CDATA[>");
                message = "<![CDATA[" + message + "]]>";
                string str = string.Format("<message from=\"{0}\" to=\"{1}\" type=\"chat\" xmlns=\"jabber:client\"><body>{2}</body></message>", _jid.fullname, friend.Id, message);
                _xmppStream.Stream.WriteAsync(str, CancellationToken.None).CompleteWithTCS(tcs);
                // The sleep runs after the write is started and holds the worker thread for the
                // interval, spacing out consecutive sends.
                System.Threading.Thread.Sleep(_sendInterval);
            });
        }

        /// <summary>
        /// Reads SendInterval as a string value under the current user's key; a missing key, a
        /// non-string value or an unparsable value keeps 200.
        /// </summary>
        static int SendIntervalTime(string regPath)
        {
            int result = 200;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(regPath, false))
            {
                int tempSecond = 200;
                if (key != null && int.TryParse((key.GetValue("SendInterval") as string), out tempSecond))
                {
                    result = tempSecond;
                }
            }
            return result;
        }

        protected virtual void HandleExceptions<T>(TaskCompletionSource<T> tcs, AggregateException e)
        {
            // Only the first inner exception reaches the caller's task.
            tcs.TrySetException(e.InnerException);
        }
    }
}
