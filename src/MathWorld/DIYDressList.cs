/*
 * Builds and keeps the list of dress items of one type shown in a DIYYScroller on the same
 * GameObject, and feeds each visible cell its data. Init stores the type and click callback, hooks
 * SetCellView into the scroller and builds the list, so it must run before any other public
 * method. Owned counts are kept in a local dictionary that UpdateView(string) and
 * AddDressInfoAmount change; either then redraws the scroller or inserts the item and gives the
 * scroller the new count. Cell clicks come back through OnScrollerItemClick as indexes into
 * _showDressDataList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MathWorld
{
    /// <summary>
    /// 对应类型装扮物列表
    /// </summary>
    public class DIYDressList : MonoBehaviour
    {
        /// <summary>
        /// 装扮物对应容器组件
        /// </summary>
        public DIYYScroller YScroller { get; private set; }

        /// <summary>
        /// 装扮物类型
        /// </summary>
        private LandDressType _dressType;
        /// <summary>
        /// 当前展示的装扮物 list
        /// </summary>
        private List<MathWorldDressData> _showDressDataList;
        /// <summary>
        /// 装扮物点击回调
        /// </summary>
        private Action<MathWorldDressData, bool> _dressClickCallBack;
        /// <summary>
        /// new 标记的id list
        /// </summary>
        private List<string> newTagIdList;
        
        /// <summary>
        /// 领取类型衣服Id 列表
        /// </summary>
        private List<string> _rewardIdList;

        /// <summary>
        /// 当前界面装扮物数据  装扮物id --》装扮物数量
        /// </summary>
        private Dictionary<string, MathWorldDressInfo> _dressInfoDic;
        
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="type"></param>
        /// <param name="callBack"></param>
        public void Init(LandDressType type, Action<MathWorldDressData, bool> callBack)
        {
            _dressType = type;
            _dressClickCallBack = callBack;
            // The scroller must sit on this same GameObject.
            YScroller = gameObject.GetComponent<DIYYScroller>();

            // SetCellView is registered before the list is built, so the first SetData can already
            // draw cells.
            YScroller.SetOnCellViewShowCallback(SetCellView);
            UpdateView();
        }
        
        /// <summary>
        /// 更新
        /// </summary>
        private void UpdateView()
        {
            //获取装扮物信息 map
            var dressInfoDic = ProxyMathWorld.Instance.GetDressInfoDicByType(_dressType);
            // Each entry is rebuilt as a new MathWorldDressInfo, so later count changes made
            // through this class act on these objects and not on the proxy's dictionary values.
            _dressInfoDic = new Dictionary<string, MathWorldDressInfo>();
            if (dressInfoDic != null)
            {
                foreach (var kvValue in dressInfoDic)
                {
                    _dressInfoDic.Add(kvValue.Key, new MathWorldDressInfo(kvValue.Value.DressType, kvValue.Value.Id, kvValue.Value.Count));
                }
            }
            _showDressDataList = new List<MathWorldDressData>();
            // A null result becomes an empty list, so the later Contains calls need no null check.
            newTagIdList = ProxyMathWorld.Instance.GetDressNewTag(_dressType) != null ? ProxyMathWorld.Instance.GetDressNewTag(_dressType) : new List<string>();
            var unlockCityIdList = ProxyMathWorld.Instance.UnlockedCityIdList();
            List<MathWorldDressData> newTagDress = new List<MathWorldDressData>();
            // Items tagged new are held back in newTagDress and put at the front later; all others
            // keep catalogue order.
            void AddItem(MathWorldDressData data)
            {
                if (newTagIdList.Contains(data.Id))
                {
                    newTagDress.Add(data);
                }
                else
                {
                    _showDressDataList.Add(data);
                }
            }
            //根据城市解锁情况重新展示装扮物列表
            var allDressData = ProxyMathWorld.Instance.DressXmlData.GetTypeData(_dressType);
            _rewardIdList = new List<string>();
            foreach (var data in allDressData)
            {
                // Items whose unlock city is "-" need no city. All other items are shown only when
                // their city is in the unlocked list, whatever their coin value.
                if (data.UnlockCityid == "-")
                {
                    //无需解锁
                    if (data.Coin >= 0)
                    {
                        //支持贝壳购买
                        AddItem(data);
                    }
                    else if (data.Coin == -1)
                    {
                        //不支持贝壳购买时
                        if (!_rewardIdList.Contains(data.Id))
                        {
                            _rewardIdList.Add(data.Id);
                        }
                        var dressInfo = ProxyMathWorld.Instance.GetDressInfo(data.Type, data.Id);
                        if (dressInfo != null && dressInfo.Count > 0)
                        {
                            AddItem(data);
                        }
                    }
                }
                else
                {
                    //需城市解锁
                    if (unlockCityIdList.Contains(data.UnlockCityid))
                    {
                        AddItem(data);
                    }
                }
            }
            //将new 衣服 加到最前面 
            for (int i = 0; i < newTagIdList.Count; i++)
            {
                // Each match is inserted at index 0, so the front ends up in reverse order of
                // newTagIdList. For example, new ids [a, b] and other items x, y give the order b,
                // a, x, y.
                for (int j = 0; j < newTagDress.Count; j++)
                {
                    if (newTagDress[j].Id == newTagIdList[i])
                    {
                        _showDressDataList.Insert(0, newTagDress[j]);
                        break;
                    }
                }
            }
            // The scroller receives only the count; the content of each cell comes later through
            // SetCellView.
            YScroller.SetData(_showDressDataList.Count);
        }

        /// <summary>
        /// 更新装扮物 background 及数量
        /// </summary>
        /// <param name="dressId"></param>
        public void UpdateView(string dressId)
        {
            // An unknown id gets a zero entry so that the indexer below cannot throw.
            if (!_dressInfoDic.ContainsKey(dressId))
            {
                _dressInfoDic.Add(dressId, new MathWorldDressInfo(_dressType, dressId, 0));
            }
            // The count is read again from the proxy, and a missing record there is taken as zero
            // owned.
            var val = ProxyMathWorld.Instance.GetDressInfo(_dressType, dressId);
    
            if (val != null)
            {
                _dressInfoDic[dressId].Count = val.Count;
            }
            else
            {
                _dressInfoDic[dressId].Count = 0;
            }
            // An item that is already listed only needs its cells redrawn. A new item must be
            // inserted and the scroller given the new count, otherwise the extra item would not
            // appear.
            if (IsDressInShowList(dressId))
            {
                YScroller.Refresh();
            }
            else
            {
                AddDressToShowList(dressId);
                YScroller.SetData(_showDressDataList.Count);
            }
        }
        
        /// <summary>
        /// 增加装扮物
        /// </summary>
        /// <param name="dressId"></param>
        /// <param name="value"></param>
        public void AddDressInfoAmount(string dressId, int value)
        {
            if (!_dressInfoDic.ContainsKey(dressId))
            {
                _dressInfoDic.Add(dressId, new MathWorldDressInfo(_dressType, dressId, 0));
            }
            // The change applies to the local copy only; nothing here updates the proxy. For
            // example, a count of 2 with a value of 3 becomes 5.
            _dressInfoDic[dressId].Count += value;
            if (IsDressInShowList(dressId))
            {
                YScroller.Refresh();
            }
            else
            {
                AddDressToShowList(dressId);
                YScroller.SetData(_showDressDataList.Count);
            }
        }
        
        /// <summary>
        /// 装扮物是否在显示数组中
        /// </summary>
        /// <param name="dressId"></param>
        /// <returns></returns>
        private bool IsDressInShowList(string dressId)
        {
            var inList = false;
            // This is a linear scan by id, so its cost grows with the length of the list.
            for (int i = 0; i < _showDressDataList.Count; i++)
            {
                if (_showDressDataList[i].Id == dressId)
                {
                    inList = true;
                    break;
                }
            }
            return inList;
        }
        
        /// <summary>
        /// 添加装扮物到列表
        /// </summary>
        /// <param name="dressId"></param>
        private void AddDressToShowList(string dressId)
        {
            // Inserts after the last non-new item whose numeric Id is at most the new Id, or after
            // the new items at the front when there is none. For example, shown ids 2, 5, 9 and
            // new id 6 give index 2. A non-numeric Id is appended at the end.
            if (!IsDressInShowList(dressId))
            {
                var data = ProxyMathWorld.Instance.DressXmlData.GetDataById(_dressType, dressId);
                var insetIndex = _showDressDataList.Count;
                var newId = 0;
                //这里判断是为了获取到比当前装扮物Id比当前装扮物大的数据 然后少到该装扮物的位置
                if (int.TryParse(data.Id, out newId))
                {
                    insetIndex = 0;
                    for (int i = 0; i < _showDressDataList.Count; i++)
                    {
                        var oldId = 0;
                        // Items tagged new sit at the front and are left out of the Id comparison.
                        // While the insert point is still on such an item, it is moved past that
                        // item.
                        if (!newTagIdList.Contains(_showDressDataList[i].Id))
                        {
                            if (int.TryParse(_showDressDataList[i].Id, out oldId))
                            {
                                if (newId >= oldId)
                                {
                                    insetIndex = i + 1;
                                }    
                            }    
                        }
                        else if (insetIndex == i)
                        {
                            insetIndex = i + 1;
                        }
                    }
                }
                // Inserting at Count appends the item, which is what happens when the Id is not
                // numeric.
                _showDressDataList.Insert(insetIndex, data);
            }
        }

        /// <summary>
        /// 获取装扮物数量
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetDressInfoAmount(string id)
        {
            // Ids that were never added return 0 instead of throwing.
            var amount = 0;
            if (_dressInfoDic.ContainsKey(id))
            {
                amount = _dressInfoDic[id].Count;
            }
            return amount;
        }

        #region 控件逻辑

        //设置对应到cell服单的显示内容
        private void SetCellView(YScrollerCellView cell, int dataIndex)
        {
            // Every cell of this scroller must be a DIYDressItem, or the cast throws.
            var item = (DIYDressItem) cell;
            var data = _showDressDataList[dataIndex];
            // The count defaults to 0 for ids with no entry, so such a cell shows a coin price or,
            // for a reward item, the disabled tag.
            item.SetData(data, _dressInfoDic.ContainsKey(data.Id) ? _dressInfoDic[data.Id].Count : 0, OnScrollerItemClick, newTagIdList.Contains(data.Id), _rewardIdList.Contains(data.Id));
        }

        /// <summary>
        /// 装扮物点击回调
        /// </summary>
        /// <param name="dataIndex"></param>
        private void OnScrollerItemClick(int dataIndex)
        {
            var data = _showDressDataList[dataIndex];
            // The second argument tells the callback whether the item still carries a new tag at
            // click time.
            _dressClickCallBack?.Invoke(data, newTagIdList.Contains(data.Id));
        }

        /// <summary>
        /// new标记去掉
        /// </summary>
        /// <param name="data"></param>
        public void RemoveNewTag(MathWorldDressData data)
        {
            // newTagIdList is first set in UpdateView, so this guard covers a call made before
            // Init.
            if (newTagIdList == null)
            {
                return;
            }
            if (newTagIdList.Contains(data.Id))
            {
                // The id leaves the local list before the server request is sent. The item keeps
                // its place near the front; only its tag disappears on the refresh.
                newTagIdList.Remove(data.Id);
                YScroller.Refresh();
                ProxyMathWorld.Instance.OnSendServerRequest(new RemoveDressNewTagRequest(data.Type, data.Id));
            }
        }
        #endregion

        /// <summary>
        /// 从底部到头部，设置跳转位置(可以自由设置点)
        /// </summary>
        public float ListDownToUp()
        {
            var backPos = 0f;
            if (_showDressDataList != null)
            {
                // Each item adds 0.18. For example, 10 items give 1.8, which is passed to the
                // second jump and returned to the caller.
                backPos = _showDressDataList.Count * 0.18f; //最后的位置
            }
            // The view first jumps to the last item, then to index 0 with backPos as the second
            // argument.
            YScroller.JumpToPos(_showDressDataList.Count - 1);//跳到最后一个
            YScroller.JumpToPos(0, backPos);
            return backPos;
        }
    }
}
