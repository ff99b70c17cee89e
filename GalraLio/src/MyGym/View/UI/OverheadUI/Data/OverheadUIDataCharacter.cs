/*
 * Carries the state and numbers behind a character's overhead icon and writes them onto an
 * ActionIcon. ApplyData sets the background from backgroundImages at the state's index, then picks
 * the icon sprite and label by state. Desire uses exerciseImages by actionIcon, levelImages by
 * level, and an empty label. EnergyMember and the four stat states show statRemaining as the
 * label, and every other state has an empty label. Each sprite lookup is skipped when its list is
 * missing or the index is out of range, which leaves that sprite as it was.
 */
namespace GalraLio.MyGym.View.UI.OverheadUI.Data
{
    using Components;
    using UnityEngine;

    public struct OverheadUIDataCharacter
    {
        /// <summary>
        /// The values serve directly as indices into backgroundImages and iconsImages, so
        /// renumbering them changes which sprite each state gets.
        /// </summary>
        public enum State : int
        {
            Gold = 0,
            Busy = 1,
            Question = 2,
            Happy = 3,
            Angry = 4,

            Subscription = 5,
            Complete = 6,
            TrainerLevelup = 7,
            MemberReturn = 8,
            Energy = 9,

            Bucks = 10,
            Torso = 11,
            Cardio = 12,
            Arms = 13,
            Legs = 14,

            BecameSportsmen = 15,

            TimequestNew = 16,
            TimequestActive = 17,

            Desire = 18,
            EnergyMember = 19,
            Timer = 20,
            Idle = 21,
            TrainerWorkMax = 22,
            Bored = 23,
        }

        public State state;

        /// <summary>
        /// Index into exerciseImages; read only in the Desire state.
        /// </summary>
        public int actionIcon;
        /// <summary>
        /// Index into levelImages; read only in the Desire state.
        /// </summary>
        public int level;
        public int timeout;
        /// <summary>
        /// Shown as the label for EnergyMember, Torso, Cardio, Arms and Legs.
        /// </summary>
        public int statRemaining;

        public void ApplyData(ActionIcon icon)
        {
            if (icon.backgroundImages != null && icon.backgroundImages.array != null && (int) this.state >= 0 && (int) this.state < icon.backgroundImages.array.Length && icon.backgroundImages.array[(int) this.state] != null)
            {
                icon.backgroundSprite = icon.backgroundImages.array[(int) this.state];
            }
            if (this.state == State.Desire)
            {
                if (icon.exerciseImages != null && icon.exerciseImages.array != null && this.actionIcon >= 0 && this.actionIcon < icon.exerciseImages.array.Length)
                {
                    icon.iconSprite = icon.exerciseImages.array[this.actionIcon];
                }
                if (icon.levelImages != null && icon.levelImages.array != null && this.level >= 0 && this.level < icon.levelImages.array.Length)
                {
                    icon.levelSprite = icon.levelImages.array[this.level];
                }
                icon.labelText = string.Empty;
            }
            else if (this.state == State.EnergyMember)
            {
                if (icon.iconsImages != null && icon.iconsImages.array != null && (int) this.state >= 0 && (int) this.state < icon.iconsImages.array.Length)
                {
                    icon.iconSprite = icon.iconsImages.array[(int) this.state];
                }
                // Cleared outside Desire so that a level sprite set for an earlier state does not
                // stay on the icon.
                icon.levelSprite = null;
                icon.labelText = statRemaining.ToString();
            }
            else
            {
                if (icon.iconsImages != null && icon.iconsImages.array != null && (int) this.state >= 0 && (int) this.state < icon.iconsImages.array.Length)
                {
                    icon.iconSprite = icon.iconsImages.array[(int) this.state];
                }
                icon.levelSprite = null;
                // For example, Arms with statRemaining 3 shows the label "3", while Gold shows an
                // empty label.
                if (this.state == State.Torso || this.state == State.Cardio || this.state == State.Arms || this.state == State.Legs)
                {
                    icon.labelText = statRemaining.ToString();
                }
                else
                {
                    icon.labelText = string.Empty;
                }
            }
        }
    }
}
