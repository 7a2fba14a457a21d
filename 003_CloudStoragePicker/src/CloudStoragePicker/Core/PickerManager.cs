/*
 * Keeps the host's providers as creators keyed by their id, behind one shared instance, and
 * reaches accounts through them. Lookups and listings read the dictionary under its lock, and each
 * picker query asks the creators for their kept accounts anew. A new account is made as a key
 * first and then signed in; its key is removed again when sign-in does not complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker
{
    /// <summary>
    /// The pickers the host offers: one creator per provider, registered by the host at start,
    /// and the signed-in accounts each creator keeps.
    /// </summary>
    public partial class PickerManager
    {
        static readonly PickerManager _instance = new PickerManager();

        /// <summary>
        /// Adding a creator whose Id is already present replaces the earlier one.
        /// </summary>
        readonly Dictionary<int, PickerCreator> _creators = new Dictionary<int, PickerCreator>();

        public static PickerManager Instance
        {
            get { return _instance; }
        }

        public void AddPickerCreator(PickerCreator creator)
        {
            lock (_creators)
                _creators[creator.Id] = creator;
        }

        public PickerCreator GetPickerCreator(int id)
        {
            lock (_creators)
            {
                PickerCreator creator;
                return _creators.TryGetValue(id, out creator) ? creator : null;
            }
        }

        public PickerCreator[] GetPickerCreators()
        {
            // Sorted by Id so that listings keep a stable order; the returned array lets callers
            // go on after the lock is released.
            lock (_creators)
                return _creators.Values.OrderBy(c => c.Id).ToArray();
        }

        /// <summary>
        /// The signed-in accounts of every provider.
        /// </summary>
        public Picker[] GetPickers()
        {
            // Creators return every kept account, so the signed-in filter applies here.
            return GetPickerCreators().SelectMany(c => c.GetPickers()).Where(p => p.IsAuthorized).ToArray();
        }

        public Picker GetPicker(int creatorId, string authId)
        {
            var creator = GetPickerCreator(creatorId);
            // Searches accounts whether signed in or not; null for an unknown creator or authId.
            return creator == null ? null : creator.GetPickers().FirstOrDefault(p => p.PickerAuthId == authId);
        }

        public bool IsAuthorized(Picker picker)
        {
            return picker.IsAuthorized;
        }

        /// <summary>
        /// Signs a new account of the provider in; the account is forgotten again when the
        /// sign-in fails or is cancelled.
        /// </summary>
        public Task<Picker> CreateNewAccount(int creatorId)
        {
            var creator = GetPickerCreator(creatorId);
            if (creator == null)
                return Task<Picker>.Factory.FaultedTask(new ArgumentException("No picker creator " + creatorId, "creatorId"));
            return Task<Picker>.Factory.StartNewTCS(tcs =>
            {
                // Takes the lowest free numbered key, e.g. with keys 1 and 3 present it takes 2.
                var picker = creator.CreateNewAccount();
                picker.Login().ContinueWithTCSTask(tcs, task =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                        tcs.TrySetResult(picker);
                    else
                    {
                        // Deletes the account key before the task's outcome is handed on, so no
                        // unsigned account stays behind.
                        creator.RemoveAccount(picker);
                        task.TransferToTCS(tcs);
                    }
                });
            });
        }

        public Task Login(Picker picker)
        {
            return picker.Login();
        }

        public Task Logout(Picker picker)
        {
            return picker.Logout();
        }
    }
}
