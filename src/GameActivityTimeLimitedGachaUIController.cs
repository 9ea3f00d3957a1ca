/*
 * Drives the time-limited gacha page from the player context. UpdateTimeLimitedGachaState hides
 * the result page and redraws the featured card, the free pulls left, the score, the score boxes
 * and the ranking. ShowOneGet, ShowOneGetQuick and ShowTenGet open the nested result page; its
 * again and confirm buttons, like the pull and refresh buttons, only raise events. Score box
 * clicks go to a single callback set through RegScoreBonusBoxItemClickEvent rather than to an
 * event.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

/// <summary>
/// The time-limited gacha panel: the featured card, the free pulls left, the pull buttons, the
/// player's score, the score boxes (each showing the score it needs), the score ranking, and the
/// results of one pull (with or without the cut-in) or ten pulls.
/// </summary>
public class GameActivityTimeLimitedGachaUIController : UIControllerBase
{
    [AutoBind] public UISprite SuperCardSprite;
    [AutoBind] public UILabel CountLeftLabel;
    [AutoBind] public UILabel ScoreLabel;
    [AutoBind] public UIButton OneGetButton;
    [AutoBind] public UIButton TenGetButton;
    [AutoBind] public UIButton RefreshButton;
    [AutoBind] public PveInstanceLevelsBoxItemController ScoreBox1;
    [AutoBind] public PveInstanceLevelsBoxItemController ScoreBox2;
    [AutoBind] public PveInstanceLevelsBoxItemController ScoreBox3;
    [AutoBind] public CutSceneController CutSceneCtrl;
    [AutoBind] public GameActivityScoreRankItemController RankItemTemplate;

    public event Action EventOnSuperRareGachaOneGetButtonClick;
    public event Action EventOnSuperRareGachaTenGetButtonClick;
    public event Action EventOnOneGetAgainButtonClick;
    public event Action EventOnGachaGetConfirmClick;
    public event Action EventOnTLGRefreshButtonClick;
    public event Action<ConfCardInfo> EventOnSuperCardSpriteClick;

    /// <summary>
    /// Single callback for score box clicks; registering again replaces it, and ClearContext drops
    /// it.
    /// </summary>
    private Action<PveInstanceLevelsBoxItemController> _onScoreBoxClick;
    private List<GameActivityScoreRankItemController> _rankItems = new List<GameActivityScoreRankItemController>();

    private void Awake()
    {
        UIEventListener.Get(OneGetButton.gameObject).onClick += go => EventOnSuperRareGachaOneGetButtonClick?.Invoke();
        UIEventListener.Get(TenGetButton.gameObject).onClick += go => EventOnSuperRareGachaTenGetButtonClick?.Invoke();
        UIEventListener.Get(RefreshButton.gameObject).onClick += go => EventOnTLGRefreshButtonClick?.Invoke();
        // The again and confirm buttons sit on the nested result page but are wired here, so this
        // controller raises their events.
        UIEventListener.Get(CutSceneCtrl.OneGachaGetCtrl.AgainButton.gameObject).onClick += go => EventOnOneGetAgainButtonClick?.Invoke();
        UIEventListener.Get(CutSceneCtrl.ConfirmButton.gameObject).onClick += go => EventOnGachaGetConfirmClick?.Invoke();
        // The featured card is looked up at click time from the first entry of the card list; with
        // no cards the click raises nothing.
        UIEventListener.Get(SuperCardSprite.gameObject).onClick += go =>
        {
            List<int> cards = GameClient.instance.playerContext.TimeLimitedGachaCardList;
            if (cards.Count > 0)
            {
                EventOnSuperCardSpriteClick?.Invoke(LogicDataHelper.ConfigDataLoader.GetCardInfo(cards[0]));
            }
        };
        // All three boxes route to the same callback, which receives the clicked box.
        foreach (PveInstanceLevelsBoxItemController box in new[] { ScoreBox1, ScoreBox2, ScoreBox3 })
        {
            PveInstanceLevelsBoxItemController b = box;
            UIEventListener.Get(b.gameObject).onClick += go => _onScoreBoxClick?.Invoke(b);
        }
    }

    public override void ClearContext()
    {
        EventOnSuperRareGachaOneGetButtonClick = null;
        EventOnSuperRareGachaTenGetButtonClick = null;
        EventOnOneGetAgainButtonClick = null;
        EventOnGachaGetConfirmClick = null;
        EventOnTLGRefreshButtonClick = null;
        EventOnSuperCardSpriteClick = null;
        _onScoreBoxClick = null;
    }

    public void RegScoreBonusBoxItemClickEvent(Action<PveInstanceLevelsBoxItemController> onClick) { _onScoreBoxClick = onClick; }

    /// <summary>
    /// Back from a result, the pull page shows again with the free pulls left.
    /// </summary>
    public void UpdateTimeLimitedGachaState(Dictionary<string, SpriteInfo> sprites)
    {
        PlayerContext ctx = GameClient.instance.playerContext;
        // The result page is hidden on every update, even when none was open.
        CutSceneCtrl.gameObject.SetActive(false);
        CountLeftLabel.text = ctx.TimeLimitedGachaCountLeft.ToString();
        // With no card, or no picture resource for it, the icon stays null and is still passed to
        // SetSprite.
        ConfCardInfo card = ctx.TimeLimitedGachaCardList.Count > 0 ? LogicDataHelper.ConfigDataLoader.GetCardInfo(ctx.TimeLimitedGachaCardList[0]) : null;
        SpriteInfo icon = null;
        if (card != null)
        {
            ConfCardPictureInfo picture = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(card.CardPictureId);
            if (picture != null && picture.NormalPicRes != null)
            {
                sprites.TryGetValue(picture.NormalPicRes, out icon);
            }
        }
        UIViewHelper.SetSprite(SuperCardSprite, icon);
        SuperCardSprite.gameObject.SetActive(true);
        ScoreLabel.text = ctx.TimeLimitedPlayerScore.ToString();
        PveInstanceLevelsBoxItemController[] boxes = { ScoreBox1, ScoreBox2, ScoreBox3 };
        for (int i = 0; i < boxes.Length; i++)
        {
            // Boxes beyond the number of score rewards are hidden, so at most three rewards are
            // ever shown.
            boxes[i].gameObject.SetActive(i < ctx.TimeLimitedGachaScoreRewardList.Count);
            if (i < ctx.TimeLimitedGachaScoreRewardList.Count)
            {
                TimeLimitedGachaInfoAck.ScoreReward box = ctx.TimeLimitedGachaScoreRewardList[i];
                // Taken boxes are Got; otherwise a score of 120 against a need of 100 gives
                // UnlockNotGet, and 80 gives NotUnlock.
                BoxState state = box.IsTaken ? BoxState.Got : (ctx.TimeLimitedPlayerScore >= box.NeedScore ? BoxState.UnlockNotGet : BoxState.NotUnlock);
                // The box receives its index, its box id and the needed score multiplied by 100,
                // so a need of 30 is passed as 3000.
                boxes[i].SetBox(i, box.BoxId, box.NeedScore * 100, state);
            }
        }
        // The ranking is redrawn from the context's rank list on every state update.
        RefreshRankList(ctx.TimeLimitedGachaRankList);
    }

    /// <summary>
    /// One row per ranked player, in the server's order.
    /// </summary>
    public void RefreshRankList(List<ProScoreRank> ranks)
    {
        UIViewHelper.Fill(RankItemTemplate, _rankItems, ranks.Count);
        for (int i = 0; i < ranks.Count; i++)
        {
            // Ranks are numbered from 1 by list position, not taken from the server data.
            _rankItems[i].InitRankItem(i + 1, ranks[i].Name, ranks[i].Score);
        }
    }

    public void ShowOneGet(ClientCardInfo card, SpriteInfo normal, SpriteInfo cutIn) { CutSceneCtrl.ShowOne(card, normal, cutIn); }
    /// <summary>
    /// Same as ShowOneGet but with no cut-in sprite; its cutIn argument is not used.
    /// </summary>
    public void ShowOneGetQuick(ClientCardInfo card, SpriteInfo normal, SpriteInfo cutIn) { CutSceneCtrl.ShowOne(card, normal, null); }

    /// <summary>
    /// The loaded sprites are keyed by atlas; each card takes its own sprite name in its atlas.
    /// </summary>
    public void ShowTenGet(List<ClientCardInfo> cards, Dictionary<string, SpriteInfo> atlasSprites)
    {
        var sprites = new List<SpriteInfo>();
        foreach (ClientCardInfo card in cards)
        {
            // When no loaded entry matches the atlas path, the card's SpriteInfo keeps whatever
            // atlas its constructor gave it and is still added to the list.
            SpriteInfo own = new SpriteInfo(card.confCardPictureInfo.NormalPicRes);
            SpriteInfo loaded;
            if (atlasSprites.TryGetValue(own.atlasPath, out loaded))
            {
                own.atlas = loaded.atlas;
            }
            sprites.Add(own);
        }
        CutSceneCtrl.ShowTen(sprites);
    }

    /// <summary>
    /// The result page: one card (after its cut-in when there is one) or ten.
    /// </summary>
    public class CutSceneController : UIControllerBase
    {
        [AutoBind] public UISprite CutInSprite;
        [AutoBind] public UIButton ConfirmButton;
        [AutoBind] public OneGachaGetController OneGachaGetCtrl;
        [AutoBind] public UISprite TenCardTemplate;

        private List<UISprite> _tenCards = new List<UISprite>();

        public void ShowOne(ClientCardInfo card, SpriteInfo normal, SpriteInfo cutIn)
        {
            gameObject.SetActive(true);
            UIViewHelper.SetSprite(CutInSprite, cutIn);
            // A single result asks Fill for zero ten-card rows, and a ten result hides the single
            // card and the cut-in, so each path undoes the other's display.
            UIViewHelper.Fill(TenCardTemplate, _tenCards, 0);
            OneGachaGetCtrl.gameObject.SetActive(true);
            // A null card leaves the name empty.
            OneGachaGetCtrl.CardNameLabel.text = card == null ? string.Empty : card.CardName;
            UIViewHelper.SetSprite(OneGachaGetCtrl.CardSprite, normal);
        }

        public void ShowTen(List<SpriteInfo> cards)
        {
            gameObject.SetActive(true);
            CutInSprite.gameObject.SetActive(false);
            OneGachaGetCtrl.gameObject.SetActive(false);
            UIViewHelper.Fill(TenCardTemplate, _tenCards, cards.Count);
            for (int i = 0; i < cards.Count; i++)
            {
                UIViewHelper.SetSprite(_tenCards[i], cards[i]);
            }
        }
    }

    /// <summary>
    /// One pulled card with the "again" button, which is free while free pulls are left and costs
    /// gold after.
    /// </summary>
    public class OneGachaGetController : UIControllerBase
    {
        [AutoBind] public UISprite CardSprite;
        [AutoBind] public UILabel CardNameLabel;
        [AutoBind] public UIButton AgainButton;
        [AutoBind] public GameObject FreeTag;
        [AutoBind] public UILabel NeedGoldLabel;

        /// <summary>
        /// Mode "Free" shows only the free tag and "Gold" only the gold cost; any other string
        /// hides both.
        /// </summary>
        public void SwitchMode(string mode)
        {
            FreeTag.SetActive(mode == "Free");
            NeedGoldLabel.gameObject.SetActive(mode == "Gold");
        }

        public void SetNeedGold(int gold) { NeedGoldLabel.text = gold.ToString(); }
    }
}
