/*
 * Renders the guild event log into an NGUI text list and keeps a free/used pool of list item
 * controllers. UpdateGuilLog clears the UITextList found on the parent of LogItemUIPrefab, then
 * turns each ProGuildEventInfo into one line. Each line has a timestamp prefix and a string-table
 * format looked up by a key built from "GuildLog" plus an event-specific suffix, filled with the
 * operator, target, level or instance name. AllocateListItem, FreeListItem and FreeAllItem move
 * controllers between ItemFreeList and ItemUsedList, activating items on allocation and
 * deactivating them on release, so callers reuse objects instead of creating new ones. The close
 * button only raises EventOnCloseButtonClick.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;

public class GuildLogUIController : UIControllerBase
{
    [UnityEngine.HideInInspector]
    public event Action EventOnCloseButtonClick;

    [AutoBindAttribute]
    public UIButton CloseButton;

    [AutoBindAttribute]
    public UILabel LogItemUIPrefab;

    /// <summary>
    /// Pooled item controllers that are inactive and ready for reuse; AllocateListItem always takes
    /// from the front.
    /// </summary>
    List<UIControllerBase> ItemFreeList = new List<UIControllerBase>();
    /// <summary>
    /// Item controllers currently handed out and active; FreeAllItem empties this list into
    /// ItemFreeList.
    /// </summary>
    List<UIControllerBase> ItemUsedList = new List<UIControllerBase>();

    public void Awake()
    {
        // CloseButton must be bound before Awake runs, since its GameObject is dereferenced here.
        UIEventListener.Get(CloseButton.gameObject).onClick += OnCloseButtonClick;
    }

    internal void UpdateGuilLog(List<ProGuildEventInfo> proGuildEventInfoList)
    {
        // The text list lives on the template label's parent; clearing it first means each call
        // replaces the whole log instead of appending to it.
        UITextList uiTextList = LogItemUIPrefab.transform.parent.GetComponent<UITextList>();
        // 先清除
        uiTextList.Clear();

        //遍历Guild事件
        string strFormat = string.Empty;
        string str_ret = string.Empty;
        string strStringTableKey = string.Empty;
        // Prefix for every string-table key, e.g. "GuildLog" + "AddMember" gives
        // "GuildLogAddMember".
        string logKeyWord = "GuildLog";
        foreach (var proGuildEventInfo in proGuildEventInfoList)
        {
            // 时间字符串
            string timrStr = new DateTime(proGuildEventInfo.Time).ToString("yyyy/MM/dd HH:mm");
            // Time is read as DateTime ticks and formatted as yyyy/MM/dd HH:mm; the two trailing
            // spaces separate it from the event text, and it is passed as {0} in every format.
            timrStr += "  ";

            // The raw protocol integer is cast to GuildEvent; values not listed below reach
            // default, which assigns nothing.
            GuildEvent event_type = (GuildEvent)proGuildEventInfo.EventType;

            switch (event_type)
            {
                case GuildEvent.GuildEvent_AddMember:
                    {
                        strStringTableKey = logKeyWord + "AddMember";
                        // The table entry's Value is used as the format; {0} is the timestamp
                        // prefix and {1} the operator name.
                        strFormat = LogicDataHelper.ConfigDataLoader.GetStringTableInfo(strStringTableKey, "{0}  {1}  join to Guild").Value;
                        str_ret = string.Format(strFormat, timrStr, proGuildEventInfo.OperatorName);
                    }
                    break;
                case GuildEvent.GuildEvent_KickMember:
                    {
                        strStringTableKey = logKeyWord + "KickMember";
                        // A kick by a VP reads a separate entry, key "GuildLogKickMemberForVP", so
                        // VP and CEO kicks can be worded differently.
                        if(proGuildEventInfo.OperatorTitle == (int)GuildTitle.GuildTitle_VP) 
                        {
                            strStringTableKey += "ForVP";
                        }
                        
                        strFormat = LogicDataHelper.ConfigDataLoader.GetStringTableInfo(strStringTableKey, "{0} CEOorVP {1} Set {2} to Dismiss").Value;
                        // {1} is the operator who acted and {2} the member affected.
                        str_ret = string.Format(strFormat, timrStr, proGuildEventInfo.OperatorName, proGuildEventInfo.DestName);
                    }
                    break;
                case GuildEvent.GuildEvent_LevelUp:
                    {
                        strStringTableKey = logKeyWord + "LevelUp";
                        
                        strFormat = LogicDataHelper.ConfigDataLoader.GetStringTableInfo(strStringTableKey, "{0}  Level UP to {1}").Value;
                        // Here {1} is the guild's new level instead of a member name.
                        str_ret = string.Format(strFormat, timrStr, proGuildEventInfo.GuildLevel);
                    }
                    break;
                case GuildEvent.GuildEvent_RemoveMember:
                    {
                        strStringTableKey = logKeyWord + "RemoveMember";
                        
                        strFormat = LogicDataHelper.ConfigDataLoader.GetStringTableInfo(strStringTableKey, "{0} {1}  is out").Value;
                        str_ret = string.Format(strFormat, timrStr, proGuildEventInfo.OperatorName);
                    }
                    break;
                case GuildEvent.GuildEvent_SetToCEO:
                    {
                        strStringTableKey = logKeyWord + "SetToCEO";

                        strFormat = LogicDataHelper.ConfigDataLoader.GetStringTableInfo(strStringTableKey, "{0} CEO {1} Set {2} to CEO").Value;
                        str_ret = string.Format(strFormat, timrStr, proGuildEventInfo.OperatorName, proGuildEventInfo.DestName);
                    }
                    break;
                case GuildEvent.GuildEvent_SetToStaff:
                    {
                        strStringTableKey = logKeyWord + "SetToStaff";
                        // This variant is keyed on a CEO operator, giving
                        // "GuildLogSetToStaff_CEO", whereas kick and instance-open add "ForVP" for
                        // a VP operator.
                        if (proGuildEventInfo.OperatorTitle == (int)GuildTitle.GuildTitle_CEO)
                        {
                            strStringTableKey += "_CEO";
                        }

                        strFormat = LogicDataHelper.ConfigDataLoader.GetStringTableInfo(strStringTableKey, "{0} CEOorVP {1} Set {2} to Staff").Value;
                        str_ret = string.Format(strFormat, timrStr, proGuildEventInfo.OperatorName, proGuildEventInfo.DestName);
                    }
                    break;
                case GuildEvent.GuildEvent_SetToVP:
                    {
                        strStringTableKey = logKeyWord + "SetToVP";

                        strFormat = LogicDataHelper.ConfigDataLoader.GetStringTableInfo(strStringTableKey, "{0} CEO {1} Set {2} to VP").Value;
                        str_ret = string.Format(strFormat, timrStr, proGuildEventInfo.OperatorName, proGuildEventInfo.DestName);
                    }
                    break;
                case GuildEvent.GuildEvent_InstanceOpen:
                    {
                        strStringTableKey = logKeyWord + "InstanceOpen";
                        if (proGuildEventInfo.OperatorTitle == (int)GuildTitle.GuildTitle_VP)
                        {
                            strStringTableKey += "ForVP";
                        }
                        
                        strFormat = LogicDataHelper.ConfigDataLoader.GetStringTableInfo(strStringTableKey, "{0} CEOorVP {1} OpenInstance {2} ").Value;
                        // The instance name is looked up only when InsId is non-zero; for zero
                        // this case assigns no text.
                        if(proGuildEventInfo.InsId != 0)
                        {
                            // {2} becomes the configured instance Name for InsId.
                            ConfPveInstanceInfo pveinfo = LogicDataHelper.ConfigDataLoader.GetPveInstanceInfo(proGuildEventInfo.InsId);
                            str_ret = string.Format(strFormat, timrStr, proGuildEventInfo.OperatorName, pveinfo.Name);
                        }
                    }
                    break;
                default:
                    break;
            }

            // 添加一条Guild事件记录
            uiTextList.Add(str_ret);
        }
    }

    /// <summary>
    /// Invoked by UIEventListener with the clicked object, which is ignored; subscribers are
    /// notified only if any are attached.
    /// </summary>
    private void OnCloseButtonClick(UnityEngine.GameObject go)
    {
        if(EventOnCloseButtonClick != null)
        {
            EventOnCloseButtonClick();
        }
    }

    /// <summary>
    /// Returns a pooled controller if one is free; otherwise it instantiates prefab as a child of
    /// parent via NGUITools.AddChild and takes its T_UICtrl component. Either way the item is
    /// recorded in ItemUsedList and activated, and free items are reused in the order they were
    /// freed.
    /// </summary>
    public T_UICtrl AllocateListItem<T_UICtrl>(UnityEngine.GameObject prefab, UnityEngine.GameObject parent)
        where T_UICtrl : UIControllerBase
    {
        T_UICtrl ret;

        if (ItemFreeList.Count > 0)
        {
            // The first free item is cast with as, so it is expected to already be a T_UICtrl.
            ret = ItemFreeList[0] as T_UICtrl;
            ItemUsedList.Add(ItemFreeList[0]);
            ItemFreeList.RemoveAt(0);
        }
        else
        {
            // prefab must carry a T_UICtrl component, since ret is dereferenced below.
            var obj = NGUITools.AddChild(parent, prefab);

            ret = obj.GetComponent<T_UICtrl>();
            ItemUsedList.Add(ret);
        }

        // Reused items were deactivated on release, so activation is needed on both paths.
        ret.gameObject.SetActive(true);

        return ret;
    }

    /// <summary>
    /// Moves one item back to the pool and hides it; unlike FreeAllItem it does not call
    /// ClearContext, so the item's state stays until it is reused.
    /// </summary>
    public void FreeListItem<T_UICtrl>(T_UICtrl uiCtrl)
        where T_UICtrl : UIControllerBase
    {
        ItemUsedList.Remove(uiCtrl);
        ItemFreeList.Add(uiCtrl);
        uiCtrl.gameObject.SetActive(false);
    }

    /// <summary>
    /// Releases every handed-out item: each has ClearContext called, is appended to ItemFreeList
    /// and is deactivated. ItemUsedList is emptied only after the loop, so the list is not modified
    /// while it is being enumerated.
    /// </summary>
    public void FreeAllItem<T_UICtrl>()
        where T_UICtrl : UIControllerBase
    {
        // 全部节点失能
        foreach (UIControllerBase item in ItemUsedList)
        {
            item.ClearContext();
            this.ItemFreeList.Add(item);
            item.gameObject.SetActive(false);
        }

        //清除队列
        ItemUsedList.Clear();
    }
}
