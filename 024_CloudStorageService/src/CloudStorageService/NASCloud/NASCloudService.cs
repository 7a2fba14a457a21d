/*
 * Serves NAS devices as a cloud store behind OAuth2 login. Login trades the redirect code for
 * tokens and writes the access token and its validity window to shared data. User info and the
 * device list load lazily through blocking .Result calls. Loading devices also builds each
 * device's root folder into _deviceFolderDic, which the folder lookups read. Ids are split on '>':
 * with several devices the first part is searched on every device to find the owner, and with one
 * device Devices[0] is used directly.
 */
using CloudStorageService.Extensions;
using CloudStorageService.OAuth2;
using CloudStorageService.Synology;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OAuth2API = RecipientService.OAuth2.OAuth2API;

namespace CloudStorageService.NASCloud
{
	public class NASCloudService : OAuth2Service, ICloudService, IEDPService
	{
		/// <summary>
		/// Maps a device id to its root folder. Only the Devices getter fills it, so
		/// GetDeviceFolder and the "device" lookups expect Devices to have been read first.
		/// </summary>
		private Dictionary<string, NASCloudDeviceFolder> _deviceFolderDic = new Dictionary<string, NASCloudDeviceFolder>();
		private Dictionary<string, NASCloudFolder> _deviceTrashfolderDic = new Dictionary<string, NASCloudFolder>();

		public NASCloudService(IAuthHandler handler, OAuth2Config config)
			: base(handler, config)
		{
		}

		private Device[] _devices;
		public Device[] Devices
		{
			get
			{
				// .Result blocks the caller until user info and devices arrive; a failed task
				// surfaces here as an AggregateException.
				if (null == _devices || 0 == _devices.Length)
				{
					_devices = GetDevices(UserInfo.id).Result;

					foreach (var device in _devices)
					{
						// The guard keeps a root folder already built on an earlier load instead
						// of building it again.
						if (!_deviceFolderDic.ContainsKey(device.id))
						{
							_deviceFolderDic[device.id] = CreateDeviceFolder(device).Result;
						}
					}
					_isMultiDevices = _devices.Length > 1;
				}

				return _devices;
			}
		}

		private UserInfo _userInfo;
		public UserInfo UserInfo
		{
			get
			{
				if (null == _userInfo)
				{
					_userInfo = GetUserInfo().Result;
				}

				return _userInfo;
			}
		}

		private bool _isMultiDevices;
		public bool IsMultiDevices
		{
			get
			{
				// An empty map means devices were never loaded, so reading Devices loads them and
				// sets the flag; otherwise the cached flag is returned.
				if (0 == _deviceFolderDic.Count)
				{
					_isMultiDevices = (Devices.Length > 1);
				}

				return _isMultiDevices;
			}
		}

		public KnownFolderKey SupportedFolders => KnownFolderKey.None;

		public bool IsEmptyTrashSupport => false;

		public bool SupportGetTrashedItems => false;

		public Task EmptyTrash()
		{
			throw new NotSupportedException();
		}

		public Task<CloudAccountInfo> GetAccountInfo()
		{
			return Task.Factory.StartNewTCS<CloudAccountInfo>(tcs =>
			{
				CloudAccountInfo accountInfo = new CloudAccountInfo
				{
					userId = UserInfo.id,
					userName = UserInfo.name,
					displayName = UserInfo.nickname,
					email = UserInfo.email,
					accountType = string.Empty,
					countryId = string.Empty,
					groupName = string.Empty
				};

				tcs.TrySetResult(accountInfo);
			});
		}

		public CloudCapability GetCapability()
		{
			return CloudCapability.SUPPORT_YUNOS_DOC | CloudCapability.SUPPORT_MULTI_DIRECTORY | CloudCapability.SUPPORT_ALBUM;
		}

		protected override void CompleteLoginURLMode(TaskCompletionSource<VoidTaskResult> tcs, Uri url, string callback)
		{
			string code = OAuth2API.ParseAuthenticateRedirectURL(url);

			// Tokens are stored only once shared data is acquired. The refresh token goes to
			// SecureRefreshToken and the access token to _accessToken.
			NASCloudAPI.GetAccessToken(this, _config.tokenURL, code, _config.clientId, _config.secret, callback).ContinueWithTCS(tcs, accessToken =>
			{
				_authHandler.AcquireShareDataTCS(true, tcs, shareData =>
				{
					SecureRefreshToken = accessToken.refreshToken;
					_accessToken = accessToken.accessToken;
					_tokenValidStart = Now;
					// Expiry is moved 300 seconds earlier so the token is treated as stale before
					// the server rejects it; with expireTime 3600 the window is 3300 seconds.
					_tokenValidEnd = _tokenValidStart + (accessToken.expireTime - 300);

					shareData.Write(_accessToken, _tokenValidStart, _tokenValidEnd);
					shareData.SafeDispose();

					tcs.TrySetResult();
				});
			});
		}

		public string GetDomain(ICloudEntry cloudEntry)
		{
			return NASCloudAPI.EndpointURLs.deviceUrl;
		}

		public ICloudFile GetFileById(string fileId, string filename)
		{
			if (IsMultiDevices)
			{
				// For "abc>x" only "abc" is searched on each device; the device whose item name
				// equals filename owns the file.
				string[] arr = fileId.Split(new char[] { '>' });
				var device = FindItemDevice(arr[0], filename).Result;
				if (null != device)
				{
					return new NASCloudFile(fileId, filename, null, device, this);
				}
				else
				{
					throw new CloudFileNotFoundException(filename);
				}
			}
			else
			{
				return new NASCloudFile(fileId, filename, null, Devices[0], this);
			}
		}

		public ICloudFolder GetFolderById(string folderId, string foldername)
		{
			// Every folder id reaching here needs a '>' so that arr[1] exists.
			string[] arr = folderId.Split(new char[] { '>' });
			if (IsMultiDevices)
			{
				// The virtual multi-device root is recognised before any device is queried.
				if (NASCloudMultiDeviceRootFolder.MultiDeviceRootId == arr[0])
				{
					return new NASCloudMultiDeviceRootFolder(this);
				}

				var device = FindItemDevice(arr[0], foldername).Result;
				if (null != device)
				{
					// A second part of "device" marks a device root, which returns the cached
					// folder instead of a new one.
					if ("device" == arr[1])
					{
						return _deviceFolderDic[device.id];
					}
					else
					{
						return new NASCloudFolder(folderId, foldername, null, device, this);
					}
				}
				else
				{
					throw new CloudFolderNotFoundException();
				}
			}
			else
			{
				if ("device" == arr[1])
				{
					return _deviceFolderDic[Devices[0].id];
				}
				else
				{
					return new NASCloudFolder(folderId, foldername, null, Devices[0], this);
				}
			}
		}

		public Task<ICloudFolder> GetKnownFolder(KnownFolderKey key)
		{
			return Task.Factory.StartNewTCS<ICloudFolder>(tcs =>
			{
				switch (key)
				{
					// Root and Home give the same top folder: the virtual root when there are
					// several devices, else the single device's root.
					case KnownFolderKey.Root:
					case KnownFolderKey.Home:
						if (IsMultiDevices)
						{
							tcs.TrySetResult( new NASCloudMultiDeviceRootFolder(this));
						}
						else
						{
							tcs.TrySetResult( _deviceFolderDic[Devices[0].id]);
						}
						break;
					default:
						throw new ArgumentOutOfRangeException(nameof(key), key, "Not supported KnownFolderKey");
				}
			});
		}

		private Task<Device> FindItemDevice(string itemId, string itemName)
		{
			return Task.Factory.StartNewTCS<Device>(tcs =>
			{
				int count = 0;
				foreach (var device in Devices)
				{
					// All devices are queried without waiting on one another. The first name match
					// wins through TrySetResult, and later TrySetResult calls, including the final
					// null, are ignored.
					NASCloudAPI.GetItemInfo(this, device.netWork.proxyURL, itemId).ContinueWithTCSTask(tcs, task =>
					{
						// A device that doesn't know the id leaves the answer to the others.
						TaskExtension.HandOn(tcs);
						if (TaskStatus.RanToCompletion == task.Status)
						{
							if (task.Result.name == itemName)
							{
								tcs.TrySetResult(device);
							}
						}
						// The counter is shared by every device callback, so it is bumped
						// atomically; once the last device has answered without a match, the
						// result is null.
						if (Devices.Length == Interlocked.Increment(ref count))
						{
							tcs.TrySetResult(null);
						}
					});
				}
			});
		}

		public Task<long> GetMaxUploadSize()
		{
			// No upload limit is reported, so long.MaxValue is returned.
			return Task.Factory.CompletedTask(long.MaxValue);
		}

		public Task<CloudQuota> GetQuota()
		{
			throw new NotSupportedException();
		}

		public Task<ICloudEntry[]> GetTrashedItems(CancellationToken cancellationToken = new CancellationToken())
		{
			throw new NotSupportedException();
		}

		public ICloudFolder GetDeviceFolder(string deviceId)
		{
			// Throws KeyNotFoundException for an id whose root folder was never built.
			return _deviceFolderDic[deviceId];
		}

		private Task<NASCloudDeviceFolder> CreateDeviceFolder(Device device)
		{
			return Task.Factory.StartNewTCS<NASCloudDeviceFolder>(tcs =>
			{
				// Each device's root is fetched by the id "root" through that device's proxy URL.
				NASCloudAPI.GetItemInfo(this, device.netWork.proxyURL, "root").ContinueWithTCS(tcs, item =>
				{
					tcs.TrySetResult(new NASCloudDeviceFolder(item, null, device, this));
				});
			});
		}

		private Task<UserInfo> GetUserInfo()
		{
			return Task.Factory.StartNewTCS<UserInfo>(tcs =>
			{
				GetUserInfoTcs(tcs);
			});
		}
		void GetUserInfoTcs(TaskCompletionSource<UserInfo> tcs)
		{
			NASCloudAPI.GetUserInfo(this).ContinueWithTCSTask(tcs, task =>
			{
				if (task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
				{
					tcs.TrySetResult(task.Result);
				}
				else if (task.Status == System.Threading.Tasks.TaskStatus.Faulted)
				{
					// On a rate limit the whole request is retried with the same tcs after the
					// server's delay, e.g. DelaySeconds 5 waits 5000 ms.
					if (task.Exception.InnerException is CloudRateLimitException rateLimitExc)
					{
						Utils.DelayExecute(rateLimitExc.DelaySeconds * 1000, CancellationToken.None, () => GetUserInfoTcs(tcs));
					}
				}
			});
		}

		private Task<Device[]> GetDevices(string userId)
		{
			return Task.Factory.StartNewTCS<Device[]>(tcs =>
			{
				NASCloudAPI.GetDevices(this, userId).ContinueWithTCS(tcs, devices =>
				{
					if (0 == devices.Length)
					{
						// No connected device is an error carrying the account email, which
						// UserInfo has already cached.
						throw new NasNoDeviceConnectedException(UserInfo.email);
					}
					tcs.TrySetResult(devices);
				});
			});
		}

		protected override string GetExtraAuthParam()
		{
			// A fixed query fragment that starts with '&', so it can be appended to an existing
			// query.
			string AUTH_ADDITIONAL_PARAM = @"&connection=Username-Password-Authentication&sso=false&audience=mycloud.com&protocol=oauth2&prompt=login";
			return AUTH_ADDITIONAL_PARAM;
		}

		#region skydrive method
		/// <summary>
		/// Explicit interface members forward to the OAuth2Service login and logout.
		/// </summary>
		Task ICloudService.Login()
		{
			return base.Login();
		}

		Task ICloudService.Logout()
		{
			return base.Logout();
		}
		#endregion
	}
}
