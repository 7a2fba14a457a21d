/*
 * Represents a team as a folder whose children are its channels' files folders rather than drive
 * items. Listing asks for the team's channels, fetches each channel's files folder concurrently,
 * and waits for all of them; channels failing with access-denied or forbidden are left out.
 * Searching reuses that listing, runs one paged search per distinct drive found in the channel
 * ids, and merges the results. Loading fills the name and link from the team's site info and
 * parents the folder under a teams root folder.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService
{
    namespace TeamsSharePoint
    {
        internal class TeamsSharePointTeamFolder : TeamsSharePointFolder, ICloudFolderSearchFiles
        {
            public TeamsSharePointTeamFolder(string id, string name, TeamsSharePointFolder parentFolder, TeamsSharePointService service)
                : base(id, name, parentFolder, service)
            {
            }
            
            /// <summary>
            /// Replaces the inherited flags instead of adding to them, so unlike other folders it
            /// does not deny space usage.
            /// </summary>
            public override EntryCapability Capability => EntryCapability.PreventRefresh;
            
            /// <summary>
            /// The entries are channel folders built from each channel's files folder info, all
            /// with this team folder as parent.
            /// </summary>
            public override Task<ICloudEntry[]> List(CancellationToken cancellationToken = default(CancellationToken))
            {
                return Task.Factory.StartNewTCS<ICloudEntry[]>(tcs =>
                {
                    TeamsSharePointAPI.ListChannels(TeamId, _service, cancellationToken).ContinueWithTCS(tcs, (channelInfos) =>
                    {
                        List<TeamsSharePointFolder> channels = new List<TeamsSharePointFolder>();
                        List<Task<ItemInfo>> channelFilesTasks = new List<Task<ItemInfo>>();

                        for (int i = 0; i < channelInfos.itemInfos.Length; i++)
                        {
                            var channelInfo = channelInfos.itemInfos[i];
                            // Every request starts before any is awaited, so the lookups for all
                            // channels run concurrently.
                            channelFilesTasks.Add(TeamsSharePointAPI.GetChannelFilesFolder(TeamId, channelInfo.id, _service, cancellationToken));
                        }

                        // With no channels there is nothing to wait on, so an empty array is
                        // returned at once.
                        if (channelFilesTasks.Count > 0)
                        {
                            Task.Factory.ContinueWhenAllTCSTask(channelFilesTasks.ToArray(),
                            tcs, (tasks) =>
                            {
                                for (int i = 0; i < tasks.Length; i++)
                                {
                                    var task = (Task<ItemInfo>)tasks[i];
                                    // Results are checked in channel order. A cancelled one marks
                                    // tcs cancelled but the loop goes on, and the later
                                    // TrySetResult then has no effect.
                                    switch (task.Status)
                                    {
                                        case TaskStatus.RanToCompletion:
                                            var channelFilesFolder = task.Result;
                                            channels.Add(new TeamsSharePointChannelFolder(TeamId, channelFilesFolder, this, _service));
                                            break;
                                        case TaskStatus.Canceled:
                                            tcs.TrySetCanceled();
                                            break;
                                        case TaskStatus.Faulted:
                                            AggregateException tasksException = task.Exception;
                                            var _ = tasksException.InnerExceptions;
                                            // Channels the user cannot reach are skipped. Any
                                            // other fault fails the whole listing and leaves the
                                            // loop.
                                            if (tasksException.InnerException is CloudAccessDeniedException ||
                                                tasksException.InnerException is CloudForbiddenException) break;
                                            tcs.TrySetException(tasksException.InnerExceptions);
                                            return;
                                    }
                                }
                                tcs.TrySetResult(channels.ToArray());
                            });
                        }
                        else
                        {
                            tcs.TrySetResult(channels.ToArray());
                        }
                    });
                });
            }

            /// <summary>
            /// Searches each channel's files folder instead of this folder's own drive item, with
            /// the same wildcard rewriting as the base class.
            /// </summary>
            public override Task<ICloudEntry[]> SearchFiles(string name, SearchOptions searchOptions,
                Action<ICloudEntry[]> enumCloudEntryVirtualizationAction, CancellationToken cancellationToken = default(CancellationToken))
            {
                return Task.Factory.StartNewTCS<ICloudEntry[]>(tcs =>
                {
                    List<ICloudEntry> teamsSharePointEntries = new List<ICloudEntry>();

                    List<TaskCompletionSource<ICloudEntry[]>> searchTasksTCS = new List<TaskCompletionSource<ICloudEntry[]>>();

                    name = name.Replace("?", ".").Replace("*", " ");

                    List<Task<ICloudEntry[]>> searchTasks;
                    List<string> Ids;

                    List<string> ChannelIds = new List<string>();

                    List(cancellationToken).ContinueWithTCS(tcs, (channels) => {
                        foreach (var channel in channels)
                        {
                            // Channel ids read as team<drive<item<channel. For example
                            // "T<D1<I1<channel" searches drive D1 under item I1. Only the first
                            // channel seen on each drive is searched, so a second channel on D1 is
                            // skipped.
                            Ids = new List<string>(((TeamsSharePointChannelFolder)channel).Id.Split('<'));
                            if (Ids.Count == 4 && !ChannelIds.Contains(Ids[1]))
                            {
                                ChannelIds.Add(Ids[1]);
                                var searchCloudEntryTCS = new TaskCompletionSource<ICloudEntry[]>();
                                searchTasksTCS.Add(searchCloudEntryTCS);
                                // Each search completes its own completion source. When a page
                                // callback is given, these end with empty arrays and the hits
                                // reach the callback directly.
                                SearchItemPages(new List<TeamsSharePointEntry>(), Ids[1], Ids[2], null, name, searchOptions, searchCloudEntryTCS, enumCloudEntryVirtualizationAction, cancellationToken);
                            }
                        }

                        searchTasks = new List<Task<ICloudEntry[]>>();
                        foreach (var tcsItem in searchTasksTCS)
                        {
                            searchTasks.Add(tcsItem.Task);
                        }

                        // When no channel produced a search, the result is the still-empty list.
                        if (searchTasks.Count > 0)
                        {
                            Task.Factory.ContinueWhenAllTCSTask(searchTasks.ToArray(),
                                tcs, (completedSearchTasks) =>
                                {
                                    foreach (Task<ICloudEntry[]> searchTask in completedSearchTasks)
                                    {
                                        switch (searchTask.Status)
                                        {
                                            case TaskStatus.RanToCompletion:
                                                teamsSharePointEntries.AddRange(searchTask.Result);
                                                break;
                                            // Unlike List, a cancelled search stops processing at
                                            // once.
                                            case TaskStatus.Canceled:
                                                tcs.TrySetCanceled();
                                                return;
                                            case TaskStatus.Faulted:
                                                AggregateException searchException = searchTask.Exception;
                                                var _ = searchException.InnerExceptions;
                                                // Searches denied by access rules are skipped and
                                                // the others still contribute. Any other fault fails
                                                // the whole search.
                                                if (searchException.InnerException is CloudAccessDeniedException ||
                                                    searchException.InnerException is CloudForbiddenException) break;
                                                tcs.TrySetException(searchException.InnerExceptions);
                                                return;
                                        }
                                    }

                                    tcs.TrySetResult(teamsSharePointEntries.ToArray());
                                });
                        }
                        else
                        {
                            tcs.TrySetResult(teamsSharePointEntries.ToArray());
                        }
                    });
                });
            }

            /// <summary>
            /// Replaces the name and link with the team's site info and sets a new root parent
            /// named "teams" every time. _loaded is set before tcs completes, so callers awaiting
            /// Load see it as true.
            /// </summary>
            public override Task Load()
            {
                return Task.Factory.StartNewTCS(tcs =>
                {
                    TeamsSharePointAPI.LoadTeamInfo(TeamId, _service).ContinueWithTCS(tcs, (siteInfo) => {
                        _name = siteInfo.displayName;
                        _webUrl = siteInfo.webUrl;

                        _parentFolder = new TeamsSharePointTeamRootFolder("teams", "teams", null, _service);

                        _loaded = true;

                        tcs.TrySetResult();
                    });
                });
            }
        }
    }
}
