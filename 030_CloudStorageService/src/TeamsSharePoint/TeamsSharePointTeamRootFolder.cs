/*
 * Acts as the top folder of the tree, listing one team folder for each team that GetJoinedTeams
 * returns, and it needs no load of its own.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService.TeamsSharePoint
{
    class TeamsSharePointTeamRootFolder : TeamsSharePointFolder
    {
        /// <summary>
        /// Marked loaded at construction, so no Load is needed before listing.
        /// </summary>
        public TeamsSharePointTeamRootFolder(string id, string name, TeamsSharePointFolder parentFolder, TeamsSharePointService service) 
            : base(id, name, parentFolder, service)
        {
            _loaded = true;
        }

        /// <summary>
        /// Only the trash capability, which replaces the copy, move, delete and rename flags of the
        /// base entry.
        /// </summary>
        public override EntryCapability Capability
        {
            get
            {
                return EntryCapability.TrashCapability;
            }
        }

        public override SearchCapability SearchCapability
        {
            get
            {
                return SearchCapability.GlobalSearch;
            }
        }

        public override Task<ICloudEntry[]> List(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task<ICloudEntry[]>.Factory.StartNewTCS(tcs =>
            {
                TeamsSharePointAPI.GetJoinedTeams(_service, cancellationToken)
                    .ContinueWithTCS(tcs, (teams) =>
                    {/* Task completed */
                        List<ICloudEntry> entries = new List<ICloudEntry>();
                        // A null response or a null team array yields an empty listing rather than
                        // an error.
                        if (teams != null && teams.teams != null)
                        {
                            for (int itr = 0; itr < teams.teams.Length; itr++)
                            {
                                Team team = teams.teams[itr];
                                // Team folders get ids like "t1<root<root<team", so their DriveId
                                // and ItemId both read "root".
                                string id = team.id + "<" + "root" + "<" + "root" + "<" + "team";
                                TeamsSharePointTeamFolder teamFolder = new TeamsSharePointTeamFolder(id, team.displayName, this, _service);
                                entries.Add(teamFolder);
                            }
                            tcs.TrySetResult(entries.ToArray());
                        }
                        else
                        {
                            tcs.TrySetResult(entries.ToArray()); ;
                        }
                    });
            });
        }
    }
}
