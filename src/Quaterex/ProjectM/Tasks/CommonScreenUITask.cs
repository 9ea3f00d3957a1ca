using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// A small screen on one layer, named after the task without its "Task" ending, that shows text
    /// lines through a CommonScreenUIController, and below them the rows a subclass makes clickable.
    /// Close pauses it and runs the return action, or resumes the main scene when there is none;
    /// confirm does the same unless a subclass gives it another meaning.
    /// </summary>
    public abstract class CommonScreenUITask : UITaskBase
    {
        protected Action _returnAction;

        /// <summary>
        /// A clickable row: the name of its object, its text and what a click does.
        /// </summary>
        protected class ScreenItem
        {
            public string Name;
            public string Text;
            public Action OnClick;
        }

        private List<ScreenItem> _items = new List<ScreenItem>();

        public CommonScreenUITask(string name) : base(name)
        {
        }

        protected string LayerName
        {
            get { return name.EndsWith("Task") ? name.Substring(0, name.Length - 4) : name; }
        }

        protected CommonScreenUIController _screenCtrl
        {
            get { return _uiCtrl as CommonScreenUIController; }
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            _uiLayer = SceneManager.instance.FindOrCreateLayer(LayerName, ScreenLayerType.UI, ResourcePathHelper.GetResPath(LayerName));
            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override void OnLoadResComplete()
        {
            SceneManager.instance.PushStack(_uiLayer);
            if (_uiCtrl == null)
            {
                _uiCtrl = _uiLayer.GetComponentsInChildren<CommonScreenUIController>(true)[0];
                _screenCtrl.EventOnCloseButtonClick += OnCloseButtonClick;
                _screenCtrl.EventOnConfirmButtonClick += OnConfirmButtonClick;
                _screenCtrl.EventOnItemButtonClick += OnItemButtonClick;
            }
            UpdateDynamicDataToView();
            UnblockUIInput();
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            var lines = new List<string>();
            CollectLines(lines);
            _screenCtrl.ShowLines(lines);
            _items.Clear();
            CollectItems(_items);
            _screenCtrl.ShowItemButtons(_items.ConvertAll(i => new KeyValuePair<string, string>(i.Name, i.Text)));
        }

        protected abstract void CollectLines(List<string> lines);

        protected virtual void CollectItems(List<ScreenItem> items)
        {
        }

        private void OnItemButtonClick(int index)
        {
            if (IsInputIgnored())
            {
                return;
            }
            _items[index].OnClick();
        }

        protected virtual void OnCloseButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            ReturnTo(_returnAction);
        }

        protected virtual void OnConfirmButtonClick()
        {
            OnCloseButtonClick();
        }

        protected static string DropItemText(ProDropItemInfo item)
        {
            string icon;
            string itemName;
            bool isFragment = false;
            PlayerContext.GetDetailFromDropItemInfo(item, out icon, out itemName, ref isFragment);
            return itemName + " x" + item.Num;
        }

        protected static string CardText(ClientCardInfo card)
        {
            return card.ConfCardInfo.CharacterName + " Lv." + card.Level;
        }
    }
}
