/*
 * Shows a detail card for one configured equipment or kongfu. Either SetupForStart overload copies
 * the name, star, description, icon and link list into fields, so the rest of the task works the
 * same for both kinds. Sprites for the link icons and the item icon are collected again on every
 * load. UpdateDynamicDataToViewImpl then fills the header and one row per link. Closing pauses
 * this task, then resumes the source task and runs the return action, each only when given.
 */
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows an equipment's or a kongfu's name, star and description, and the cards it links with
    /// (ClientEquipInfo.GetLinkList, ClientKongfuInfo.GetLinkList). Closing goes back to the source
    /// screen, or runs the return action, when one is given.
    /// </summary>
    public class EquipKongfuDetailUITask : UITaskBase
    {
        private string _itemName;
        private int _star;
        private string _desc;
        private string _icon;
        /// <summary>
        /// Each entry pairs a linked card with its icon resource. Each SetupForStart replaces the
        /// whole list.
        /// </summary>
        private List<KeyValuePair<ConfCardInfo, string>> _links = new List<KeyValuePair<ConfCardInfo, string>>();
        private UITaskBase _srcTask;
        private Action _returnAction;

        public EquipKongfuDetailUITask() : base(typeof(EquipKongfuDetailUITask).Name)
        {
        }

        /// <summary>
        /// Neither overload reads mode.
        /// </summary>
        public void SetupForStart(ConfEquip equipInfo, string mode, UITaskBase srcTask, Action returnAction = null)
        {
            _itemName = equipInfo.Name;
            _star = equipInfo.Star;
            _desc = equipInfo.DetailDesc;
            _icon = equipInfo.IconRes;
            // ConvertAll keeps the link list's order, which becomes the row order on screen.
            _links = ClientEquipInfo.GetLinkList(equipInfo.ID).ConvertAll(l => new KeyValuePair<ConfCardInfo, string>(l.LinkedCard, l.LinkCardIconRes));
            _srcTask = srcTask;
            _returnAction = returnAction;
        }

        public void SetupForStart(ConfKongfu kongfuInfo, string mode, UITaskBase srcTask, Action returnAction = null)
        {
            _itemName = kongfuInfo.Name;
            _star = kongfuInfo.Star;
            _desc = kongfuInfo.DetailDesc;
            _icon = kongfuInfo.IconRes;
            _links = ClientKongfuInfo.GetLinkList(kongfuInfo.ID).ConvertAll(l => new KeyValuePair<ConfCardInfo, string>(l.LinkedCard, l.LinkCardIconRes));
            _srcTask = srcTask;
            _returnAction = returnAction;
        }

        private EquipKongfuDetailUIController _detailCtrl
        {
            get { return _uiCtrl as EquipKongfuDetailUIController; }
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            _uiLayer = SceneManager.instance.FindOrCreateLayer("EquipKongfuDetailUI", ScreenLayerType.UI, ResourcePathHelper.GetResPath("EquipKongfuDetailUI"));
            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override bool IsNeedReloadDynamicRes()
        {
            // Always true, so sprites are collected again on each load, whichever item was set up
            // last.
            return true;
        }

        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
            // Null or empty icons are skipped, and a repeated icon writes the same key again. For
            // example, two links sharing an icon plus the item icon give two sprites.
            foreach (string icon in _links.Select(l => l.Value).Concat(new[] { _icon }).Where(i => !string.IsNullOrEmpty(i)))
            {
                spriteDict[icon] = new SpriteInfo(icon);
            }
        }

        protected override void OnLoadResComplete()
        {
            SceneManager.instance.PushStack(_uiLayer);
            if (_uiCtrl == null)
            {
                _uiCtrl = _uiLayer.GetComponentsInChildren<EquipKongfuDetailUIController>(true)[0];
                _detailCtrl.EventOnCloseButtonClick += OnCloseButtonClick;
            }
            UpdateDynamicDataToView();
            UnblockUIInput();
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            _detailCtrl.SetInfo(_itemName, Text("EquipKongfuDetailUI_Star", "Star {0}", _star), _desc, Sprite(_icon));
            // ShowLinks is given the link count and returns the rows, which are indexed here in
            // step with _links.
            List<EquipKongfuDetailLinkItemUIController> rows = _detailCtrl.ShowLinks(_links.Count);
            for (int i = 0; i < _links.Count; i++)
            {
                ConfCardInfo card = _links[i].Key;
                rows[i].SetCardIcon(Sprite(_links[i].Value));
                // Every row shows the item's own name beside the linked card's name, and the
                // description joins the two.
                rows[i].SetName(_itemName);
                rows[i].SetLinkCardName(card.CharacterName);
                rows[i].SetDesc(Text("EquipKongfuDetailUI_LinkDesc", "{0} with {1}", card.CharacterName, _itemName));
            }
        }

        /// <summary>
        /// Returns null when the icon is null or was not loaded, e.g. an empty icon that the sprite
        /// collection skipped.
        /// </summary>
        private SpriteInfo Sprite(string icon)
        {
            SpriteInfo sprite = null;
            if (icon != null)
            {
                _spriteDict.TryGetValue(icon, out sprite);
            }
            return sprite;
        }

        private void OnCloseButtonClick()
        {
            // Clicks are ignored while input is blocked or the task is not Running.
            if (IsBlockUIInput() || state != TaskState.Running)
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CancelButton");
            // This task is paused before anything else runs. When both a source task and a return
            // action are given, both run, source first.
            Pause();
            if (_srcTask != null)
            {
                _srcTask.Resume();
            }
            if (_returnAction != null)
            {
                _returnAction();
            }
        }
    }
}
