/*
 * Represents a channel's files folder inside a team. Its id is built from the team, drive and item
 * ids. Loading takes the display name and web link from the item info, and attaches a team folder
 * as the parent when none was given.
 */
using System;

namespace CloudStorageService
{
    namespace TeamsSharePoint
    {       
        internal class TeamsSharePointChannelFolder : TeamsSharePointFolder
        {
            public TeamsSharePointChannelFolder(string id, string name, TeamsSharePointFolder parentFolder, TeamsSharePointService service)
                : base(id, name, parentFolder, service)
            {
            }

            public TeamsSharePointChannelFolder(string teamId, ItemInfo itemInfo, TeamsSharePointFolder parentFolder, TeamsSharePointService service)
                : base(teamId, itemInfo, parentFolder, service)
            {
                // The id has four '<'-separated parts, and the team folder's search reads part 1
                // as the drive and part 2 as the item; for example "T<D<I<channel" gives drive D
                // and item I.
                _id =  teamId + "<" + itemInfo.parentReference.driveId + "<" + itemInfo.id + "<channel";
            }

            #region Fields & Properties

            public override EntryCapability Capability => EntryCapability.DenySpaceUsage | EntryCapability.PreventRefresh;

            #endregion

            #region Methods

            protected override void OnLoad(ItemInfo itemInfo)
            {
                if (String.IsNullOrEmpty(itemInfo.displayName) == false)
                {
                    _name = itemInfo.displayName;
                }
                // displayName wins. name is used only when displayName was empty and no name was
                // already set.
                if (String.IsNullOrEmpty(_name) && String.IsNullOrEmpty(itemInfo.name) == false)
                {
                    _name = itemInfo.name;
                }

                _webUrl = itemInfo.webUrl;

                if (_parentFolder == null)
                {
                    // The fallback parent has an empty name and a team id built from TeamId, so
                    // its own Load must run to fill it in.
                    _parentFolder = new TeamsSharePointTeamFolder(TeamId + "<root<root<team",
                        String.Empty, null, _service);
                }

                _loaded = true;
            }

            #endregion
        }
    }
}
