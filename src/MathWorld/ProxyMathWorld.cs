/*
 * Holds the math world's client state. OnSendServerRequest adds the pauth to each request. A
 * successful reply is read into the game info, dress counts and tags first, then passed to the
 * request's OnSuccess, then to its callback. The Get methods give null for anything not yet
 * received. Dress sprites exist only between GetDressProvider finishing and ReleaseDressProvider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

namespace MathWorld
{
    /// <summary>
    /// The math world's data: the dress table, the unlocked cities (the user's game info), the
    /// saved city lands, the dress counts and new tags, and the dress sprites (the hot-update
    /// bundle mathworld/dressasset). Every reply may carry coin_total, unlock_city_ids,
    /// last_dress_city_id, dresses {type: {id: count}} and new_tags {type: [id]}; they are taken
    /// in before the request's callback runs.
    /// </summary>
    public class ProxyMathWorld
    {
        /// <summary>(string cityId, string landId): a saved land changed.</summary>
        private const ushort UpdateCityLandEventId = 3015;

        private static ProxyMathWorld _instance;

        public static ProxyMathWorld Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ProxyMathWorld();
                }
                return _instance;
            }
        }

        private MathWorldDressXml _dressXmlData;
        private readonly Dictionary<string, CityArchive> _cityArchiveDic = new Dictionary<string, CityArchive>();
        /// <summary>
        /// Maps each type to its dress ids and owned counts; a type appears only after a reply has
        /// carried counts for it.
        /// </summary>
        private readonly Dictionary<LandDressType, Dictionary<string, MathWorldDressInfo>> _dressInfoDic = new Dictionary<LandDressType, Dictionary<string, MathWorldDressInfo>>();
        /// <summary>
        /// A reply replaces a type's whole list of new ids rather than merging into it.
        /// </summary>
        private readonly Dictionary<LandDressType, List<string>> _newTagDic = new Dictionary<LandDressType, List<string>>();
        private AssetItem _dressProviderItem;
        private ResProvider _dressProvider;

        public MathWorldDressXml DressXmlData
        {
            get
            {
                // The table is parsed on first access, so XmlManager must have the MathWorldDress
                // rows by then.
                if (_dressXmlData == null)
                {
                    _dressXmlData = new MathWorldDressXml(XmlManager.Instance.Rows("MathWorldDress"));
                }
                return _dressXmlData;
            }
        }

        public List<string> UnlockedCityIdList()
        {
            // This returns the game info's own list, which ReadReply replaces with a new one, so a
            // caller that holds on to it keeps the old contents.
            return ProxyPlayer.Instance.CurrentUserInfo.GameInfo.UnlockCityIds;
        }

        public bool IsCityHaveUnlock(string cityId)
        {
            return UnlockedCityIdList().Contains(cityId);
        }

        public void OnSendServerRequest(MathWorldRequest request)
        {
            // pauth is added last, so it overwrites any form value of that name.
            request.Form["pauth"] = ProxyPlayer.Instance.CurrentUserInfo.PAuth;
            NetworkManager.Instance.SendCmd(request.Cmd, request.Form, handle =>
            {
                NetResultData result = CmdRequestData.GetResultData(handle, false);
                // Only a success code with a body changes state. OnSuccess runs after ReadReply,
                // so it sees coins, cities and counts already updated; a failure skips both steps.
                if (result.ErrorCode == EERRORCODE.RequestSuccess && result.ResultData != null)
                {
                    ReadReply(result.ResultData);
                    request.OnSuccess(result.ResultData);
                }
                // This runs on success and failure alike, so callers must check result.ErrorCode
                // themselves.
                request.OnResult(result);
            });
        }

        /// <summary>Loads the dress sprites once; onDone(false) when the bundle cannot be loaded.</summary>
        public void GetDressProvider(Callback<bool> onDone)
        {
            if (_dressProvider != null)
            {
                onDone(true);
                return;
            }
            AssetItem item = new AssetItem("mathworld/dressasset", "DressProvider").SetHotUpdate(true);
            item.SetFinishCallBack(asset =>
            {
                // The bundle's first asset is taken as the provider. A failed load or a missing
                // ResProvider leaves _dressProvider null and answers false.
                GameObject go = asset.AssetStage == EASSETSTAGE.LOADED ? asset.AssetObjectDic[asset.AssetNameList[0]] as GameObject : null;
                _dressProvider = go != null ? go.GetComponent<ResProvider>() : null;
                // The item is kept even when loading fails, so ReleaseDressProvider still unloads
                // it.
                _dressProviderItem = item;
                onDone(_dressProvider != null);
            });
            ResourcesManager.Instance.Load(item);
        }

        public void ReleaseDressProvider()
        {
            if (_dressProviderItem != null)
            {
                // Clearing both fields makes the next GetDressProvider call load the bundle again.
                ResourcesManager.Instance.UnLoad(_dressProviderItem);
            }
            _dressProviderItem = null;
            _dressProvider = null;
        }

        /// <summary>The sprite named Type_Id, null before GetDressProvider.</summary>
        public Sprite GetDressSprite(LandDressType type, string id)
        {
            // For example, a roof with id 12 is looked up as "Roof_12".
            return _dressProvider != null ? _dressProvider.GetSprite(type + "_" + id) : null;
        }

        public CityArchive GetCityArchive(string cityId)
        {
            CityArchive archive;
            return _cityArchiveDic.TryGetValue(cityId, out archive) ? archive : null;
        }

        /// <summary>The saved land, null when it was never dressed.</summary>
        public LandArchive GetLandArchive(string cityId, string landId)
        {
            CityArchive archive = GetCityArchive(cityId);
            return archive != null ? archive.GetLandArchiveInfo(landId) : null;
        }

        public Dictionary<string, MathWorldDressInfo> GetDressInfoDicByType(LandDressType type)
        {
            Dictionary<string, MathWorldDressInfo> dic;
            return _dressInfoDic.TryGetValue(type, out dic) ? dic : null;
        }

        public MathWorldDressInfo GetDressInfo(LandDressType type, string id)
        {
            Dictionary<string, MathWorldDressInfo> dic = GetDressInfoDicByType(type);
            MathWorldDressInfo info;
            return dic != null && dic.TryGetValue(id, out info) ? info : null;
        }

        public List<string> GetDressNewTag(LandDressType type)
        {
            List<string> ids;
            return _newTagDic.TryGetValue(type, out ids) ? ids : null;
        }

        internal void SetCityArchive(string cityId, CityArchive archive)
        {
            // Replaces the city's whole archive, dropping any lands saved before, and broadcasts
            // no event.
            _cityArchiveDic[cityId] = archive;
        }

        internal void SetLandArchive(string cityId, LandArchive land)
        {
            if (!_cityArchiveDic.ContainsKey(cityId))
            {
                // A land saved before its city's archive was fetched starts an empty archive that
                // holds only this land.
                _cityArchiveDic[cityId] = new CityArchive(null);
            }
            _cityArchiveDic[cityId].SetLandArchive(land);
            // The broadcast comes after the store, so GetLandArchive already gives the new land to
            // any listener.
            BroadcastManager.Broadcast<string, string>(UpdateCityLandEventId, cityId, land.LandId);
        }

        private void ReadReply(Hashtable data)
        {
            var gameInfo = ProxyPlayer.Instance.CurrentUserInfo.GameInfo;
            // Each field is taken only when its key is present; a reply that leaves one out keeps
            // the old value.
            if (data.ContainsKey("coin_total"))
            {
                gameInfo.CoinTotal = HashtableUtility.GetSafeIntValue(data, "coin_total");
            }
            if (data.ContainsKey("unlock_city_ids"))
            {
                gameInfo.UnlockCityIds = new List<string>(HashtableUtility.GetArrayValueByArrayList<string>(data, "unlock_city_ids"));
            }
            if (data.ContainsKey("last_dress_city_id"))
            {
                gameInfo.LastDressCityId = HashtableUtility.GetSafeStringValue(data, "last_dress_city_id");
            }
            // The user info is saved locally after every successful reply, even one that carries
            // none of these keys.
            ProxyPlayer.Instance.SaveLocalUserInfo();
            foreach (LandDressType type in Enum.GetValues(typeof(LandDressType)))
            {
                // dresses is keyed by type name, for example "House"; when that entry is missing
                // or not a table, the type's counts stay as they were.
                Hashtable counts = data["dresses"] is Hashtable ? ((Hashtable)data["dresses"])[type.ToString()] as Hashtable : null;
                if (counts != null)
                {
                    SetDressCounts(type, counts);
                }
                // A type whose tag list comes back null keeps its old list.
                string[] newTags = HashtableUtility.GetArrayValueByArrayList<string>(data["new_tags"] as Hashtable, type.ToString());
                if (newTags != null)
                {
                    _newTagDic[type] = new List<string>(newTags);
                }
            }
        }

        /// <summary>Takes the counts in and tells MathWorldUpdateDressInfoEvent of each one that changed.</summary>
        private void SetDressCounts(LandDressType type, Hashtable counts)
        {
            if (!_dressInfoDic.ContainsKey(type))
            {
                _dressInfoDic[type] = new Dictionary<string, MathWorldDressInfo>();
            }
            // Ids missing from the reply keep their old counts, because nothing is removed here.
            foreach (DictionaryEntry entry in counts)
            {
                string id = entry.Key.ToString();
                int count = HashtableUtility.GetSafeIntValue(counts, id);
                MathWorldDressInfo info = GetDressInfo(type, id);
                if (info == null || info.Count != count)
                {
                    // A new info object replaces the old one instead of changing its Count. For
                    // example, {"12": 3} for an unknown house adds an entry and sends one event,
                    // while a later 3 sends nothing.
                    _dressInfoDic[type][id] = new MathWorldDressInfo(type, id, count);
                    BroadcastManager.Broadcast<LandDressType, string>(EventName.MathWorldUpdateDressInfoEvent, type, id);
                }
            }
        }
    }
}
