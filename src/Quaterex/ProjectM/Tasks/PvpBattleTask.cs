/*
 * Runs one PvP fight on a client battle simulation built from the server's seed and both teams.
 * SetupForStart has to come before the task starts: it stores the fight info, the drop info and
 * the task to return to, and builds the two team infos that resource loading and the battle both
 * read. The UI layer's load event and the dynamic resource callback both check
 * CheckLoadResComplete. OnLoadResComplete therefore runs from whichever of them completes the set
 * of field layer, UI layer and dynamic resources. At the battle's end the characters play their
 * end states and the result UI opens with the drops; closing it stops this task and resumes the
 * return task if found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.BattleSimulater;
using Quaterex.ProjectM.BattleSimulater.FightActorNs;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Plays a PvP fight the server has already decided (its seed and both teams), then shows the
    /// result and the drops, and goes back to the screen that started it.
    /// </summary>
    public class PvpBattleTask : BattleTask, IPvpBattleListener
    {
        protected ProPVPFightInfo _fightInfo;
        protected ProPVPFightDropInfo _dropInfo;
        protected PlayerBattleTeamInfo _team0;
        protected PlayerBattleTeamInfo _team1;
        protected PvpBattleSimCtx _currPvpBattleSimCtx;
        /// <summary>
        /// Type of the task to resume when the result closes; it is looked up by its type name, and
        /// null means nothing is resumed.
        /// </summary>
        private Type _returnTask;
        private PvpBattleResultUIController _resultUICtrl;
        /// <summary>
        /// Drop icon sprites keyed by icon name. They are filled while resources are gathered, get
        /// their atlases once loaded, and are then handed to the result UI.
        /// </summary>
        private readonly Dictionary<string, SpriteInfo> _itemSprites = new Dictionary<string, SpriteInfo>();

        public PvpBattleTask() : this(typeof(PvpBattleTask))
        {
        }

        public PvpBattleTask(Type taskType) : base(taskType.Name)
        {
        }

        public void SetupForStart(ProPVPFightInfo fightInfo, ProPVPFightDropInfo dropInfo, string selfName, string enemyName, int fightType, Type returnTask)
        {
            _fightInfo = fightInfo;
            _dropInfo = dropInfo;
            _returnTask = returnTask;
            _team0 = new PlayerBattleTeamInfo();
            _team1 = new PlayerBattleTeamInfo();
            // Both teams are built here from the fight info's slot info, so the card lists that
            // StartLoadDynamicRes and the battle read exist before loading starts.
            PlayerContext.InitTeamInfoFromSlotInfo(_team0, fightInfo.Team0);
            PlayerContext.InitTeamInfoFromSlotInfo(_team1, fightInfo.Team1);
            mBattleFieldBG = "Assets/ArtistAssets/Prefabs/Scene/PveBattleBackground.prefab";
        }

        protected override bool OnStart()
        {
            // The loading screen shown here is hidden again in OnLoadResComplete once everything
            // has loaded.
            UITaskManager.Instance.ShowLoading(true);
            return base.OnStart();
        }

        protected override void OnStop()
        {
            // Background music started in OnLoadResComplete is stopped here.
            AudioManager.Instance.StopBackGroundMusic();
            ClearBattleSimContext();
            base.OnStop();
        }

        protected void ClearBattleSimContext()
        {
            _currPvpBattleSimCtx = null;
            currBattle = null;
        }

        protected override void StartLoadUILayer()
        {
            uiLayer = SceneManager.instance.FindOrCreateLayer("PvpBattleUI", ScreenLayerType.UI, ResourcePathHelper.GetResPath("PvpBattleUI"));
            uiLayer.events += OnLayerLoadFinished;
        }

        private void OnLayerLoadFinished(string layerName, string eventName, string param)
        {
            // A layer that finishes after the task has stopped is ignored; otherwise completion
            // also waits for the dynamic resources.
            if (state != TaskState.Stopped && CheckLoadResComplete())
            {
                OnLoadResComplete();
            }
        }

        /// <summary>
        /// Loads the field, both teams' models and cut-in pictures, their skills' effects, the
        /// damage fonts, the character attachments and the drops' icons.
        /// </summary>
        protected override void StartLoadDynamicRes()
        {
            mIsDynamicResLoaded = false;
            // A set, so an atlas or prefab shared by several cards or items is requested only
            // once.
            HashSet<string> resources = new HashSet<string> { mBattleFieldBG, ClientDefine.BLOCK_EFFECT_NAME, ClientDefine.CHARACTER_ATTACHMENT_PREFAB_PATH + ClientDefine.CHARACTER_SHADOW_PREFAB_NAME };
            foreach (PlayerBattleTeamInfo team in new[] { _team0, _team1 })
            {
                foreach (CardInfo card in team.CardInfoList)
                {
                    SpriteInfo body = new SpriteInfo(LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(card.ConfCardInfo.CardPictureId).BattleCutInRes);
                    // Keyed by card id, so when both teams hold a card with the same id, the later
                    // entry replaces the earlier one.
                    mBodySprites[card.CardId] = body;
                    resources.Add(body.atlasPath);
                    mDynamicResPaths.Add(card.ConfAvatarInfo.BodyModelRes);
                    ConfActiveSkillInfo skill = LogicDataHelper.ConfigDataLoader.GetActiveSkillInfo(card.ConfCardInfo.ActiveSkillId);
                    if (skill != null)
                    {
                        // A skill's effect fields are added as they are; the empty ones are
                        // removed after the loop.
                        mDynamicResPaths.AddRange(new[] { skill.CastingStartEffect, skill.CastingStartEffectSlave, skill.CastingEffect, skill.FallingObjectEffect, skill.OnHitEffect });
                        skill.BufIdList.ForEach(id => global::Assets.Scripts.Core.BattleResouceFilter.AddBufEffects((Quaterex.ProjectM.ConfigDataLoader.ClientConfigDataLoader)LogicDataHelper.ConfigDataLoader, id, mDynamicResPaths));
                    }
                }
            }
            // Only the model and skill paths are filtered here; fonts and selection prefabs are
            // added after this.
            mDynamicResPaths.RemoveAll(string.IsNullOrEmpty);
            foreach (EDamageType type in new[] { EDamageType.eOrdinary, EDamageType.eHealing, EDamageType.eHurtByActiveSkill, EDamageType.ePoison })
            {
                mFontResPaths.Add(ClientDefine.GetFontNameWithDamageType(type));
            }
            foreach (ProfessionType type in new[] { ProfessionType.PROFESSION_WARRIOR, ProfessionType.PROFESSION_ROGUE, ProfessionType.PROFESSION_WIZARD, ProfessionType.PROFESSION_PRIEST })
            {
                mCharSelectionResPaths.Add(ClientDefine.GetSelectionPrefabName(type));
            }
            foreach (ProDropItemInfo item in _dropInfo == null ? new List<ProDropItemInfo>() : _dropInfo.RandomDrop)
            {
                string icon, itemName;
                bool isFragment = false;
                // A drop gets a sprite only when its details are found and its icon is not empty.
                if (PlayerContext.GetDetailFromDropItemInfo(item, out icon, out itemName, ref isFragment) && !string.IsNullOrEmpty(icon))
                {
                    _itemSprites[icon] = new SpriteInfo(icon);
                    resources.Add(_itemSprites[icon].atlasPath);
                }
            }
            // The separate path lists are kept as they are, because OnDynamicResLoaded walks each
            // of them to fill its own table.
            resources.UnionWith(mDynamicResPaths);
            resources.UnionWith(mFontResPaths);
            resources.UnionWith(mCharSelectionResPaths);

            Dictionary<string, UnityEngine.Object> loaded = new Dictionary<string, UnityEngine.Object>();
            LoadAssetsTask loadTask = new LoadAssetsTask("LoadPvpResourcesTask", resources, loaded);
            // The loaded assets come back through the shared dictionary when the load task stops.
            loadTask.onStop += (Task task) => OnDynamicResLoaded(loaded);
        }

        private void OnDynamicResLoaded(Dictionary<string, UnityEngine.Object> loaded)
        {
            Func<string, GameObject> get = path =>
            {
                UnityEngine.Object obj;
                // A path that was not loaded, or whose asset is not a GameObject, gives null.
                return loaded.TryGetValue(path, out obj) ? obj as GameObject : null;
            };
            mBattleFieldBackground = GameObject.Instantiate(get(mBattleFieldBG)) as GameObject;
            mCharacterShadowPrefab = get(ClientDefine.CHARACTER_ATTACHMENT_PREFAB_PATH + ClientDefine.CHARACTER_SHADOW_PREFAB_NAME);
            mCharBlockEffectPrefab = get(ClientDefine.BLOCK_EFFECT_NAME);
            mDynamicResPaths.ForEach(path => mDynamicRes[path] = get(path));
            mCharSelectionResPaths.ForEach(path => mCharSelectionPrefabs[path] = get(path));
            mFontResPaths.ForEach(path => mFonts[path] = get(path).GetComponent<UIFont>());
            List<SpriteInfo> sprites = new List<SpriteInfo>(mBodySprites.Values);
            sprites.AddRange(_itemSprites.Values);
            foreach (SpriteInfo sprite in sprites)
            {
                GameObject atlas = get(sprite.atlasPath);
                // An atlas that did not load leaves the sprite's atlas null.
                sprite.atlas = atlas == null ? null : atlas.GetComponent<UIAtlas>();
            }
            // Set before the completion check, because CheckLoadResComplete reads it.
            mIsDynamicResLoaded = true;
            if (state != TaskState.Stopped && CheckLoadResComplete())
            {
                OnLoadResComplete();
            }
        }

        protected override bool CheckLoadResComplete()
        {
            return fieldLayer.isLoaded && uiLayer.isLoaded && mIsDynamicResLoaded;
        }

        protected override void OnLoadResComplete()
        {
            UITaskManager.Instance.ShowLoading(false);
            base.OnLoadResComplete();
            SceneManager.instance.PushStack(uiLayer);
            _resultUICtrl = uiLayer.GetComponentsInChildren(typeof(PvpBattleResultUIController), true)[0] as PvpBattleResultUIController;
            // The result UI starts hidden; OnPostBattleEnd later initialises it with the outcome
            // and the drops.
            NGUITools.SetActive(_resultUICtrl.gameObject, false);
            _resultUICtrl.CloseResultUIEvent += OnResultUIClosed;
            // The index of a flipped card is sent to the server as the chosen drop.
            _resultUICtrl.EventFlippingCardOnClick += index => GameClient.instance.playerContext.OnPvpFightChooseDropItemReq(index);
            mSkillCutinAnimationCtrl = uiLayer.GetComponentsInChildren(typeof(SkillCutinAnimationController), true)[0] as SkillCutinAnimationController;
            PostOnLoadResComplete();
            PMCommonUtility.PlayBackgroundMusicWithID("PVPBattleBG");
        }

        protected override bool StartBattle()
        {
            try
            {
                _currPvpBattleSimCtx = new PvpBattleSimCtx();
                // This task is the battle's listener through IPvpBattleListener, and the time
                // scale is applied once the battle exists.
                currBattle = new PvpBattle(ConstDefine.BattleTickFrameTime, _fightInfo.RandomSeed, _currPvpBattleSimCtx, this, _team0, _team1);
                UpdateBattleTimeScale();
            }
            catch (Exception e)
            {
                // A failure to build the battle is logged and reported as false instead of being
                // thrown.
                Debug.SystemLogException(e.ToString());
                return false;
            }
            return true;
        }

        protected override GameObject OnCreateCharacterObject(FightActor actor)
        {
            // The model comes from the preloaded resources, keyed by the fighter's avatar info;
            // any actor whose team id is not 0 passes true as the third argument.
            return CreateCharacter(mDynamicRes[GetFighterAvatorInfo(actor)], actor.ProfessionType, actor.TeamId != 0, false);
        }

        protected override void OnPostBattleEnd()
        {
            // The time scale is reset to 1 before the end states play.
            Time.timeScale = 1.0f;
            foreach (PMCharacterController charCtrl in mActorIdToCharCtrlMap.Values)
            {
                charCtrl.IsBattleEnded = true;
                // A character plays victory when its IsArmy() equals whether team 0 won. If team 0
                // wins, army characters play victory and the others idle; if team 1 wins, army
                // characters idle and the others play victory.
                charCtrl.OnStateEnter(charCtrl.IsArmy() == (currBattle.SimCtx.WinTeam == ProSimBattleResultType.Team0Win) ? PMCharacterController.ECharacterStateType.eVictory : PMCharacterController.ECharacterStateType.eIdle);
            }
            _resultUICtrl.InitBattleResultUI(currBattle.SimCtx.WinTeam == ProSimBattleResultType.Team0Win, _dropInfo, _itemSprites, false);
        }

        private void OnResultUIClosed(PvpBattleResultUIController.EButtonType type)
        {
            // Stop runs first, then the return task is found by its type's name; with no return
            // type or no such task, nothing is resumed.
            Stop();
            Task returnTask = _returnTask == null ? null : UITaskManager.Instance.GetUITask(_returnTask.Name);
            if (returnTask != null)
            {
                returnTask.Resume();
            }
        }

        void IPvpBattleListener.OnPvpFightActorTakeSkillBall(bool taken, FightActor actor)
        {
        }

        void IPvpBattleListener.OnPvpDecreaseSkillBall(FightActor actor, int cost)
        {
        }

        void IPvpBattleListener.OnPvpFightStart()
        {
        }
    }
}
