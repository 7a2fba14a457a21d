/*
 * Connects to an Exchange server through the EWS managed API and collects every contact reachable
 * from the mailbox's Contacts folder tree. ConnectToService builds a traced ExchangeService and
 * hands it to ConfigureService, which sets credentials and the endpoint. GetAllContacts walks the
 * folders from GetAllContactsFolders, pages through their items and expands contact groups into
 * member contacts. Both public entry points send failures through HandleException. It reads the
 * HTTP response headers captured by the ServerTraceListenr attached at connect time and turns EWS
 * errors into access or connection exceptions; a service without that listener falls back to
 * HandleOtherException.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Collections;
using System.Net;

using Microsoft.Exchange.WebServices.Data;

namespace RecipientService.ExchangeContacts
{
    internal static class ExchangeContactsAPI
    {
        public static Task<ExchangeService> ConnectToService(UserData userData)
        {
            return Task<ExchangeService>.Factory.StartNewTCS(tcs =>
            {
                ExchangeService service = new ExchangeService(ExchangeVersion.Exchange2007_SP1);
                // The listener stays on the service so HandleException can later read its recorded
                // response headers. TraceFlags.All with tracing enabled makes EWS pass every trace
                // to it, and the listener keeps only the header traces.
                ServerTraceListenr listener = new ServerTraceListenr();
                service.TraceListener = listener;
                service.TraceFlags = TraceFlags.All;
                service.TraceEnabled = true;

                // The service is handed back only after ConfigureService has set both credentials
                // and URL, so callers never receive a half-configured instance.
                ConfigureService(service, userData).ContinueWithExceptionHandlerTCS(tcs, configuredService =>
                {
                    tcs.TrySetResult(configuredService);
                },
                (tcs1, ex) =>
                {
                    // The inner exception is mapped using the headers this service's listener
                    // recorded during the failed attempt.
                    tcs1.TrySetException(HandleException(ex.InnerException, service.TraceListener));
                });
            });
        }

        /// <summary>
        /// Runs the blocking EWS calls inside ExecuteNew and resolves with the same service
        /// instance it was given, now configured.
        /// </summary>
        private static Task<ExchangeService> ConfigureService(ExchangeService service, UserData userData)
        {
            return Task<ExchangeService>.Factory.StartNewTCS(tcs =>
            {
                tcs.ExecuteNew(() =>
                {
                    try
                    {
                        // The stored password is first read as Base64. If decoding or conversion
                        // throws, the raw value is used instead, so both encoded and plain stored
                        // passwords are accepted.
                        service.Credentials = new NetworkCredential(userData.EmailAddress, userData.Password.FromBase64().ToSecureString());
                    }
                    catch
                    {
                        service.Credentials = new NetworkCredential(userData.EmailAddress, userData.Password.ToSecureString());
                    }

                    // With no known URL, the endpoint is found by autodiscover from the email
                    // address, which costs a network round trip. The result is written back into
                    // userData, so a later configure with the same object goes straight to the
                    // URL.
                    if (userData.AutodiscoverUrl == null)
                    {
                        service.AutodiscoverUrl(userData.EmailAddress);
                        userData.AutodiscoverUrl = service.Url;
                    }
                    else
                    {
                        service.Url = userData.AutodiscoverUrl;
                    }
                    tcs.TrySetResult(service);
                });
            });
        }

        /// <summary>
        /// Thin public wrapper whose only added work is mapping failures through HandleException
        /// with this service's listener.
        /// </summary>
        public static Task<List<Contact>> GetAllContacts(ExchangeService service)
        {
            return Task<List<Contact>>.Factory.StartNewTCS(tcs =>
            {
                FindAllContactsAndContactGroups(service).ContinueWithExceptionHandlerTCS(tcs, contacts =>
                {
                    tcs.TrySetResult(contacts);
                },
                (tcs1, ex) =>
                {
                    tcs1.TrySetException(HandleException(ex.InnerException, service.TraceListener));
                });
            });
        }

        /// <summary>
        /// Enumerates the items of every contacts folder page by page. Plain contacts are added
        /// directly, and contact groups are expanded in place into the same list. A contact that
        /// appears in several folders, or both alone and inside a group, is added once for each
        /// appearance.
        /// </summary>
        private static Task<List<Contact>> FindAllContactsAndContactGroups(ExchangeService service)
        {
            return Task<List<Contact>>.Factory.StartNewTCS(tcs =>
            {
                List<Contact> contactList = new List<Contact>();
                int offset = 0;
                bool contactMoreItems = true;
                // One view is reused for all folders. Its Offset is the paging cursor and is reset
                // after each folder below.
                var view = new ItemView(200, offset);

                GetAllContactsFolders(service).ContinueWithTCS(tcs, folders =>
                {
                    tcs.ExecuteNew(() =>
                    {
                        foreach (ContactsFolder folder in folders)
                        {
                            while (contactMoreItems)
                            {
                                // Page size is 200. A folder with 450 items is read at offsets 0,
                                // 200 and 400, and the third result reports no more items, which
                                // ends the loop.
                                FindItemsResults<Item> folderResults = folder.FindItems(view);
                                foreach (Item item in folderResults.Items)
                                {
                                    if (item is Contact)
                                    {
                                        contactList.Add(item as Contact);
                                    }
                                    else if (item is ContactGroup)
                                    {
                                        GetContactsFromContactGroup(service, item, contactList);
                                    }
                                }
                                if (!folderResults.MoreAvailable)
                                {
                                    contactMoreItems = false;
                                }
                                else
                                {
                                    view.Offset += 200;
                                }
                            }
                            // Resetting the offset and the flag is required before the next
                            // folder. Without it, the next folder would start at the previous
                            // folder's last offset and its while loop would be skipped entirely.
                            view.Offset = 0;
                            contactMoreItems = true;
                        }
                        tcs.TrySetResult(contactList);
                    });
                });
            });
        }

        /// <summary>
        /// Returns the well-known Contacts folder first, followed by all its subfolders at any
        /// depth, found by a deep traversal paged 100 at a time.
        /// </summary>
        private static Task<Collection<Folder>> GetAllContactsFolders(ExchangeService service)
        {
            return Task<Collection<Folder>>.Factory.StartNewTCS(tcs =>
            {
                tcs.ExecuteNew(() =>
                {
                    Collection<Folder> contactFolders = new Collection<Folder>();
                    ContactsFolder rootFolder = ContactsFolder.Bind(service, WellKnownFolderName.Contacts);
                    contactFolders.Add(rootFolder);

                    int offset = 0;
                    bool contactFoldersMoreItems = true;
                    var folderView = new FolderView(100, offset);
                    folderView.Traversal = FolderTraversal.Deep;
                    // The search asks only for ids to keep pages small; each folder is then loaded
                    // on its own to get its full properties.
                    folderView.PropertySet = new PropertySet(BasePropertySet.IdOnly);

                    while (contactFoldersMoreItems)
                    {
                        FindFoldersResults folderListResults = rootFolder.FindFolders(folderView);
                        foreach (ContactsFolder folder in folderListResults.Folders)
                        {
                            folder.Load();
                            contactFolders.Add(folder);
                        }
                        if (!folderListResults.MoreAvailable)
                        {
                            contactFoldersMoreItems = false;
                        }
                        else
                        {
                            folderView.Offset += 100;
                        }
                    }
                    tcs.TrySetResult(contactFolders);
                });
            });
        }

        /// <summary>
        /// Asks the server for the group's members, binds each member id to a full item and adds
        /// contacts, recursing into nested groups. It appends to the caller's list and returns
        /// nothing.
        /// </summary>
        private static void GetContactsFromContactGroup(ExchangeService service, Item item, List<Contact> contactList)
        {
            ContactGroup contactGroup = item as ContactGroup;
            // The group must be loaded for Members to be filled in; a group with no members is
            // skipped without an expand call.
            contactGroup.Load();
            if (contactGroup.Members.Count > 0)
            {
                var expandGroupResults = service.ExpandGroup(contactGroup.Id);
                foreach (EmailAddress member in expandGroupResults.Members)
                {
                    Item contactItem = Item.Bind(service, member.Id);
                    if (contactItem is Contact)
                    {
                        contactList.Add(contactItem as Contact);
                    }
                    else if (contactItem is ContactGroup)
                    {
                        GetContactsFromContactGroup(service, contactItem, contactList);
                    }
                }
            }
        }

        /// <summary>
        /// Translates an EWS failure into the exception types the recipient service reacts to.
        /// Autodiscover and request errors are classified by matching the recorded header lines:
        /// the unauthorized pattern gives UnauthorizedAccessException and the server pattern gives
        /// CloudConnectFailureException. A malformed email address message is also reported as
        /// unauthorized. Every other case falls through to HandleOtherException, including any call
        /// without a ServerTraceListenr.
        /// </summary>
        public static Exception HandleException(Exception exception, ITraceListener traceListener)
        {
            ServerTraceListenr listener = traceListener as ServerTraceListenr;
            if (listener != null)
            {
                ArrayList traceLogs = listener.traceLogs;
                if (exception is AutodiscoverLocalException || exception is ServiceRequestException)
                {
                    Regex unauthorizedRegex = new Regex(@"^HTTP/1\.0|1 401 Unauthorized");
                    Regex serverRegex = new Regex(@"^HTTP/1\.0|1 50[0-4]");
                    // The unauthorized check runs first, so logs that match both patterns are
                    // reported as an access failure.
                    if (isMatchRegex(traceLogs,unauthorizedRegex))
                    {
                        return new UnauthorizedAccessException(exception.Message, exception);
                    }
                    else if (isMatchRegex(traceLogs,serverRegex))
                    {
                        return new CloudConnectFailureException(exception);
                    }
                }
                else if (exception.Message.Contains("The e-mail address is formed incorrectly."))
                {
                    // A malformed email address is treated like rejected credentials, so callers
                    // handle it the same way as a failed login.
                    return new UnauthorizedAccessException(exception.Message, exception);
                }
            }
            return HandleOtherException(exception);
        }

        /// <summary>
        /// An IOException is wrapped as a closed-connection failure; any other exception is
        /// returned unchanged.
        /// </summary>
        private static Exception HandleOtherException(Exception exception)
        {
            if (exception is IOException)
            {
                return new CloudConnectionClosedException((IOException)exception);
            }
            return exception;
        }

        /// <summary>
        /// Returns true at the first logged header string the pattern matches; an empty log gives
        /// false.
        /// </summary>
        private static bool isMatchRegex(ArrayList traceLogs, Regex regex)
        {
            foreach (String log in traceLogs)
            {
                if (regex.IsMatch(log))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
