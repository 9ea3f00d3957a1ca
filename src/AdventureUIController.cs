/*
 * Builds the adventure screen from four bound parts: the shared buttons and counters, the incident
 * panel, the little man's face and the way. The shared part only turns button clicks into events
 * and writes the counters. The way part scans the level config to place one special point per
 * level that holds a box, then marks each point from a bit set of taken boxes. The little man
 * shows one picture at a time, and each special point keeps its level and state so a click handler
 * can read them.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;
using UnityEngine;

namespace Controller
{
    /// <summary>
    /// The adventure screen: the shared buttons and counters, the incident panels, the little man
    /// and the way with its special points.
    /// </summary>
    public class AdventureUIController : UIControllerBase
    {
        [AutoBind] public CommonUI CommonRoot;
        [AutoBind] public AdventureUIIncidentController IncidentRoot;
        [AutoBind] public AdventureUIXiaoManRootController XiaoMan;
        [AutoBind] public WayUI WayRoot;

        public class CommonUI : UIControllerBase
        {
            [AutoBind] public UIButton InfoButton;
            [AutoBind] public UIButton InquireHonourButton;
            [AutoBind] public UIButton MainUIButton;
            [AutoBind] public UIButton ReturnButton;
            [AutoBind] public GameObject AdventureInfoUI;
            [AutoBind("AdventureInfoUI/CloseButton")] public UIButton AdventureInfoUICloseButton;
            [AutoBind] public UILabel HonourNumLabel;
            [AutoBind] public UILabel RebirthNumLabel;
            public event Action eventOnInfoButtonClick;
            public event Action eventOnInquireHonourButtonClick;
            public event Action eventOnMainUIButtonClick;
            public event Action eventOnReturnButtonClick;
            public event Action eventOnAdventureInfoUICloseButtonClick;

            /// <summary>
            /// Each button's click is forwarded to its event when the click happens, so listeners
            /// added later still get it; the info panel starts hidden until ShowAdventureInfo is
            /// called.
            /// </summary>
            private void Awake()
            {
                UIEventListener.Get(InfoButton.gameObject).onClick += go => eventOnInfoButtonClick?.Invoke();
                UIEventListener.Get(InquireHonourButton.gameObject).onClick += go => eventOnInquireHonourButtonClick?.Invoke();
                UIEventListener.Get(MainUIButton.gameObject).onClick += go => eventOnMainUIButtonClick?.Invoke();
                UIEventListener.Get(ReturnButton.gameObject).onClick += go => eventOnReturnButtonClick?.Invoke();
                UIEventListener.Get(AdventureInfoUICloseButton.gameObject).onClick += go => eventOnAdventureInfoUICloseButtonClick?.Invoke();
                AdventureInfoUI.SetActive(false);
            }

            public void SetHonourNum(int num) { HonourNumLabel.text = num.ToString(); }
            public void SetRebirthNum(int num) { RebirthNumLabel.text = num.ToString(); }
            public void ShowAdventureInfo() { AdventureInfoUI.SetActive(true); }
            public void HideAdventureInfo() { AdventureInfoUI.SetActive(false); }
        }

        /// <summary>
        /// The way: the level reached and one special point per level whose config holds a box.
        /// </summary>
        public class WayUI : UIControllerBase
        {
            [AutoBind] public UILabel ArrivedPointLabel;
            [AutoBind] public AdventureUISpecialWayPointController SpecialPointTemplate;
            private List<AdventureUISpecialWayPointController> _points = new List<AdventureUISpecialWayPointController>();
            /// <summary>
            /// Stored rather than bound at once, so it can be set before or after the points are
            /// built; it is read only when a point is clicked.
            /// </summary>
            private Action<AdventureUISpecialWayPointController> _onSpecialPointClick;

            public void SetArrivedPoint(int level) { ArrivedPointLabel.text = level.ToString(); }
            public void SetSpecialPointClickEvent(Action<AdventureUISpecialWayPointController> onClick) { _onSpecialPointClick = onClick; }

            /// <summary>
            /// Bit n of bonusTaken marks the box of level n as taken.
            /// </summary>
            public void SetSpecialPointRewardState(long bonusTaken, int currentLevel)
            {
                var levels = new List<int>();
                ConfAdventrueLevelInfo info;
                // Levels are read from 1 upward until the loader returns null, so the config's
                // levels must run without gaps: a missing level ends the scan, and later levels
                // get no point.
                for (int level = 1; (info = LogicDataHelper.ConfigDataLoader.GetAdventrueLevelInfo(level)) != null; level++)
                {
                    if (info.Content.Count != 0)
                    {
                        levels.Add(level);
                    }
                }
                // The loop below reads _points[0] to _points[levels.Count - 1], so Fill must leave
                // at least that many points.
                UIViewHelper.Fill(SpecialPointTemplate, _points, levels.Count);
                for (int i = 0; i < levels.Count; i++)
                {
                    AdventureUISpecialWayPointController point = _points[i];
                    // Example: for level 3 the mask is 1L << 3 = 8, so a bonusTaken of 0b1000
                    // marks it taken. The shift count is taken modulo 64, so only levels 0 to 63
                    // have bits of their own.
                    point.SetRewardState(levels[i], levels[i] <= currentLevel, (bonusTaken & (1L << levels[i])) != 0);
                    // Assigning with = replaces the previous handler, so calling this again does
                    // not stack clicks; point is declared inside the loop, so each closure reports
                    // its own point.
                    UIEventListener.Get(point.gameObject).onClick = go => _onSpecialPointClick?.Invoke(point);
                }
            }
        }
    }

    public class AdventureUIXiaoManRootController : UIControllerBase
    {
        public enum AdventureUIXiaoManType
        {
            Normal,
            Frightened,
            Happy,
            Depressed,
        }

        [AutoBind] public GameObject NormalPic;
        [AutoBind] public GameObject FrightenedPic;
        [AutoBind] public GameObject HappyPic;
        [AutoBind] public GameObject DepressedPic;

        public void SetXiaoManPicByType(AdventureUIXiaoManType type)
        {
            // The array must follow the enum's order, since the enum's integer value is used as
            // the index.
            GameObject[] pics = { NormalPic, FrightenedPic, HappyPic, DepressedPic };
            for (int i = 0; i < pics.Length; i++)
            {
                // Exactly one picture stays active: the one whose index equals the type.
                pics[i].SetActive(i == (int)type);
            }
        }
    }

    /// <summary>
    /// A special point of the way: its level, and a box that is locked, to take or taken.
    /// </summary>
    public class AdventureUISpecialWayPointController : UIControllerBase
    {
        [AutoBind] public UILabel LevelLabel;
        [AutoBind] public GameObject LockedBox;
        [AutoBind] public GameObject RewardBox;
        [AutoBind] public GameObject TakenBox;

        /// <summary>
        /// Kept after SetRewardState so the way's click handler can read the point's level and
        /// state.
        /// </summary>
        public int Level { get; private set; }
        public bool Reached { get; private set; }
        public bool Taken { get; private set; }

        public void SetRewardState(int level, bool reached, bool taken)
        {
            Level = level;
            Reached = reached;
            Taken = taken;
            LevelLabel.text = level.ToString();
            // At most one box shows: the locked box while the level is not reached, whatever taken
            // says, then the reward box until it is taken, then the taken box.
            LockedBox.SetActive(!reached);
            RewardBox.SetActive(reached && !taken);
            TakenBox.SetActive(reached && taken);
        }
    }
}
