/*
 * Holds one question text, set by whichever setup ran last, and one confirm action. Confirm pauses
 * the box, which takes its layer off the stack, and then calls the action, so the action runs
 * after the box has left the stack.
 */
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// A question box: a text made by one of the setups and a confirm button that runs the given
    /// action after the box closes.
    /// </summary>
    public class TipsWindowUITask : CommonScreenUITask
    {
        private string _tips;
        private Action _onConfirm;

        public TipsWindowUITask() : base(typeof(TipsWindowUITask).Name)
        {
            // A box over the screen that opened it: closing only closes the box.
            _returnAction = () => { };
        }

        /// <summary>
        /// The manager reuses the box by name and nothing clears this field, so an action set for
        /// an earlier question stays until it is set again.
        /// </summary>
        public void SetEventOnConfirm(Action onConfirm)
        {
            _onConfirm = onConfirm;
        }

        public void SetupForDaoChangActivityChallengeCountRefresh(int moneyCost, int refreshCount, int currUsedCount, int maxUsefulCount)
        {
            // {2}/{3} shows the used count against the maximum: 1 and 5 give "(1/5)".
            _tips = Text("TipsWindow_DaoChangChallengeCountRefresh", "Spend {0} gold for {1} more challenges? ({2}/{3})", moneyCost, refreshCount, currUsedCount, maxUsefulCount);
        }

        public void SetupForMysteryBussinessmanForeverBuy()
        {
            _tips = Text("TipsWindow_MysteryBussinessmanForeverBuy", "Summon the mystery merchant for ever?");
        }

        public void SetupForStartByStrengthSupplyByItem(int itemNum)
        {
            _tips = Text("TipsWindow_StrengthSupplyByItem", "Use an item to restore strength? ({0} left)", itemNum);
        }

        public void SetupForStartByStrengthRefresh(int strength, int countLeft, int cost)
        {
            // The placeholders take the arguments out of order: {2} is the cost, {0} the strength
            // and {1} the count left. So 50, 3, 20 reads "Spend 20 gold for 50 strength? (3 times
            // left)".
            _tips = Text("TipsWindow_StrengthRefresh", "Spend {2} gold for {0} strength? ({1} times left)", strength, countLeft, cost);
        }

        public void SetupForStartByEnergySupplyByItem(int itemNum)
        {
            _tips = Text("TipsWindow_EnergySupplyByItem", "Use an item to restore energy? ({0} left)", itemNum);
        }

        public void SetupForStartByEnergyRefresh(int energy, int countLeft, int cost)
        {
            _tips = Text("TipsWindow_EnergyRefresh", "Spend {2} gold for {0} energy? ({1} times left)", energy, countLeft, cost);
        }

        public void SetupForBattleResultCommitFailed()
        {
            _tips = Text("TipsWindow_BattleResultCommitFailed", "The battle result could not be sent. Log in again.");
        }

        protected override void CollectLines(List<string> lines)
        {
            lines.Add(_tips);
        }

        protected override void OnConfirmButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            // With no action set, confirm only closes the box.
            Pause();
            if (_onConfirm != null)
            {
                _onConfirm();
            }
        }
    }
}
