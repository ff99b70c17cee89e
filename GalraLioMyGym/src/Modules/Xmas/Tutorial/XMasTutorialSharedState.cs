/*
 * Holds state shared by the Christmas tutorials: the friends-gifts stage, which
 * TutorSequenceXmasFriendsGifts and TutorSequenceXmasFriendsLinaGifts read and write, and a lazily
 * loaded Santa portrait sprite used in tutorial messages.
 */
using strange.extensions.context.api;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Modules.Xmas.Logic;
using GalraLio.MyGym.Modules.Xmas.Tree;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas.Tutorial
{
    public class XMasTutorialSharedState
    {
        private static readonly string santaTutorialMessagePortraitResourcePath = "Xmas\\UI\\SantaAvatar";

        private Sprite cachedSantaTutorialMessagePortrait;

        /// <summary>
        /// Static, so every instance and every sequence sees one value. It starts at Initial, is
        /// set to InitialPartComplete by the friends-gifts sequence and to DemoModePartComplete by
        /// the follow-up.
        /// </summary>
        public static FriendsGiftsTutorialStage FriendsGiftsTutorialStage { get; set; } =
            FriendsGiftsTutorialStage.Initial;

        public Sprite SantaTutorialMessagePortrait
        {
            get
            {
                // The sprite loads on first access and is cached. If Resources.Load finds nothing
                // it returns null, so each later get tries the load again.
                if (cachedSantaTutorialMessagePortrait == null)
                {
                    cachedSantaTutorialMessagePortrait =
                        Resources.Load<Sprite>(santaTutorialMessagePortraitResourcePath);
                }

                return cachedSantaTutorialMessagePortrait;
            }
        }
    }
}
