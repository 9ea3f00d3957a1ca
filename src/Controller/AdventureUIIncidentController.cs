/*
 * Switches the adventure screen between nine nested panels, one per IncidentRootType value, by
 * activating the panel at the enum's position and deactivating the rest. Each panel raises its
 * button clicks as events or takes click actions per call, and fills its labels from values the
 * caller passes. The path and honour-buf lists rebuild item copies from a template and bind each
 * click to the item's index; the scene panel runs a timed coroutine and then calls back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using UnityEngine;

namespace Controller
{
    /// <summary>
    /// The adventure's incident panels, one per state; only the one set shows.
    /// </summary>
    public class AdventureUIIncidentController : UIControllerBase
    {
        /// <summary>
        /// Values are read as positions: SetIncidentRoot casts them to int and compares them with
        /// the index in its roots array, so this order must match that array, e.g. Scene is 8 and
        /// maps to SceneRoot, the ninth root.
        /// </summary>
        public enum IncidentRootType
        {
            Init,
            SelectingPath,
            PreparingFight,
            BattleWin,
            BattleLost,
            SelectingHonourBuf,
            ActivityLost,
            ActivityWin,
            Scene,
        }

        [AutoBind] public InitUI InitRoot;
        [AutoBind] public SelectingPathUI SelectingPathRoot;
        [AutoBind] public PreparingFightUI PreparingFightRoot;
        [AutoBind] public BattleWinUI BattleWinRoot;
        [AutoBind] public BattleLostUI BattleLostRoot;
        [AutoBind] public SelectingHonourBufUI SelectingHonourBufRoot;
        /// <summary>
        /// ActivityLostRoot and ActivityWinRoot share the ActivityResultUI type; the enum value
        /// chosen decides which of the two shows.
        /// </summary>
        [AutoBind] public ActivityResultUI ActivityLostRoot;
        [AutoBind] public ActivityResultUI ActivityWinRoot;
        [AutoBind] public SceneUI SceneRoot;

        public void SetIncidentRoot(IncidentRootType type)
        {
            UIControllerBase[] roots = { InitRoot, SelectingPathRoot, PreparingFightRoot, BattleWinRoot, BattleLostRoot, SelectingHonourBufRoot, ActivityLostRoot, ActivityWinRoot, SceneRoot };
            for (int i = 0; i < roots.Length; i++)
            {
                // Exactly one root stays active when the type is in range; a value outside 0 to 8
                // deactivates all nine.
                roots[i].gameObject.SetActive(i == (int)type);
            }
        }

        public class InitUI : UIControllerBase
        {
            [AutoBind] public UIButton StartAdventureButton;
            public event Action eventOnStartAdventureButtonClick;
            /// <summary>
            /// The button click is raised as eventOnStartAdventureButtonClick; the null-conditional
            /// call ignores clicks while nobody is subscribed.
            /// </summary>
            private void Awake() { UIEventListener.Get(StartAdventureButton.gameObject).onClick += go => eventOnStartAdventureButtonClick?.Invoke(); }
        }

        /// <summary>
        /// One item per road: its event, an info button and the item itself to choose the road.
        /// </summary>
        public class SelectingPathUI : UIControllerBase
        {
            [AutoBind] public UILabel NextSpecialPointLabel;
            [AutoBind] public PathItemUI PathItemTemplate;
            private List<PathItemUI> _items = new List<PathItemUI>();

            public void SetNextSpecialPointDistance(string pointName, int distance) { NextSpecialPointLabel.text = pointName + " " + distance; }

            public void UpdateSelectingPathItems(List<KeyValuePair<AdventrueRoadType, AdventrueEventType>> roads, Action<int> onInfoClick, Action<int> onPathClick)
            {
                UIViewHelper.Fill(PathItemTemplate, _items, roads.Count);
                for (int i = 0; i < roads.Count; i++)
                {
                    // A copy per iteration is needed: a for loop's i is one shared variable, so
                    // lambdas capturing it would all see roads.Count when clicked.
                    int index = i;
                    // The string table key is the event type's enum name after AdventureRoad_; the
                    // same name is passed as the second argument.
                    _items[i].EventLabel.text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("AdventureRoad_" + roads[i].Value, roads[i].Value.ToString()).Value;
                    // Assigning with = replaces the handler an item got on an earlier fill, so
                    // reused items never call an old callback or stack several.
                    UIEventListener.Get(_items[i].gameObject).onClick = go => onPathClick(index);
                    UIEventListener.Get(_items[i].InfoButton.gameObject).onClick = go => onInfoClick(index);
                }
            }
        }

        public class PathItemUI : UIControllerBase
        {
            [AutoBind] public UILabel EventLabel;
            [AutoBind] public UIButton InfoButton;
        }

        public class PreparingFightUI : UIControllerBase
        {
            [AutoBind] public UISprite PreparingFightSprite;
            [AutoBind] public UILabel BattleDifficultyLevelLabel;
            [AutoBind] public UIButton StartBattleButton;
            public event Action eventOnStartBattleButtonClick;
            private void Awake() { UIEventListener.Get(StartBattleButton.gameObject).onClick += go => eventOnStartBattleButtonClick?.Invoke(); }
            public void SetPreparingFightSprite(SpriteInfo sprite) { UIViewHelper.SetSprite(PreparingFightSprite, sprite); }
            public void SetBattleDifficultyLevel(int level) { BattleDifficultyLevelLabel.text = level.ToString(); }
        }

        /// <summary>
        /// A win with stars shows the honour sum; a win without stars shows the other panel.
        /// </summary>
        public class BattleWinUI : UIControllerBase
        {
            [AutoBind] public GameObject StarWinRoot;
            [AutoBind] public GameObject NoStarWinRoot;
            [AutoBind] public UILabel HonourValueLabel;
            [AutoBind] public UILabel BattleWinInfoLabel;
            [AutoBind] public UISprite BattleWinSprite;
            [AutoBind] public UIButton ContinueAdventureButton;
            public event Action eventOnContinueAdventureButtonClick;
            private void Awake() { UIEventListener.Get(ContinueAdventureButton.gameObject).onClick += go => eventOnContinueAdventureButtonClick?.Invoke(); }

            public void SetBattleWinType(bool withStar)
            {
                // The two roots are exclusive: exactly one of them is active after the call.
                StarWinRoot.SetActive(withStar);
                NoStarWinRoot.SetActive(!withStar);
            }

            /// <summary>
            /// Only formats; the total is passed in, not computed. For fightHonour 10, fightStar 3,
            /// total 30 and rewardHonour 5 the label reads 10x3=30 +5.
            /// </summary>
            public void SetHonourValueInfo(int fightHonour, int fightStar, int rewardHonour, int total) { HonourValueLabel.text = fightHonour + "x" + fightStar + "=" + total + " +" + rewardHonour; }
            public void SetBattleWinInfo(string text) { BattleWinInfoLabel.text = text; }
            public void SetBattleWinSprite(SpriteInfo sprite) { UIViewHelper.SetSprite(BattleWinSprite, sprite); }
        }

        public class BattleLostUI : UIControllerBase
        {
            [AutoBind] public UISprite BattleLoseSprite;
            [AutoBind] public UIButton ReselectPathButton;
            public event Action eventOnReselectPathButtonClick;
            private void Awake() { UIEventListener.Get(ReselectPathButton.gameObject).onClick += go => eventOnReselectPathButtonClick?.Invoke(); }
            public void SetBattleLoseSprite(SpriteInfo sprite) { UIViewHelper.SetSprite(BattleLoseSprite, sprite); }
        }

        /// <summary>
        /// One item per buf to exchange honour for (name and honour needed), and a button to take none.
        /// </summary>
        public class SelectingHonourBufUI : UIControllerBase
        {
            [AutoBind] public UILabel ArrivedPointLabel;
            [AutoBind] public UILabel HonourBufItemTemplate;
            [AutoBind] public UIButton UnselectingHonourBufButton;
            public event Action eventOnUnselectingHonourBufButtonClick;
            private List<UILabel> _items = new List<UILabel>();
            private void Awake() { UIEventListener.Get(UnselectingHonourBufButton.gameObject).onClick += go => eventOnUnselectingHonourBufButtonClick?.Invoke(); }
            public void SetChallengeArrivedPointInfo(string pointName) { ArrivedPointLabel.text = pointName; }

            public void UpdateHonourBufItems(List<ConfAdventrueHonourBufInfo> bufs, Action<int> onClick)
            {
                UIViewHelper.Fill(HonourBufItemTemplate, _items, bufs.Count);
                for (int i = 0; i < bufs.Count; i++)
                {
                    int index = i;
                    // Each line is the buf name, a space and the honour it needs.
                    _items[i].text = bufs[i].Name + " " + bufs[i].NeedHonour;
                    // As with the path items, = replaces any earlier handler, and the copied index
                    // tells onClick which buf in the list was picked.
                    UIEventListener.Get(_items[i].gameObject).onClick = go => onClick(index);
                }
            }
        }

        /// <summary>
        /// The end of an activity, won or lost: the refreshes left and a button to start again.
        /// </summary>
        public class ActivityResultUI : UIControllerBase
        {
            [AutoBind] public UILabel ResidueNumberLabel;
            [AutoBind] public UIButton RestartAdventureButton;
            public event Action eventOnRestartAdventureButtonClick;
            private void Awake() { UIEventListener.Get(RestartAdventureButton.gameObject).onClick += go => eventOnRestartAdventureButtonClick?.Invoke(); }
            public void SetResidueNumber(int num) { ResidueNumberLabel.text = num.ToString(); }
        }

        /// <summary>
        /// The walk along the chosen road: it lasts the given time (WalkTime when none), then the
        /// end action runs.
        /// </summary>
        public class SceneUI : UIControllerBase
        {
            private const float WalkTime = 1f;

            /// <summary>
            /// A null time falls back to WalkTime, so a null call waits 1 second and a call with
            /// 2.5f waits 2.5 seconds before onEnd runs.
            /// </summary>
            public void StartAdventureAnimation(float? time, Action onEnd) { StartCoroutine(Walk(time ?? WalkTime, onEnd)); }

            private IEnumerator Walk(float time, Action onEnd)
            {
                // WaitForSeconds uses scaled time, and Unity stops a coroutine when its object is
                // deactivated, so switching SetIncidentRoot away from Scene before the wait ends
                // means onEnd never runs.
                yield return new WaitForSeconds(time);
                onEnd();
            }
        }
    }
}
