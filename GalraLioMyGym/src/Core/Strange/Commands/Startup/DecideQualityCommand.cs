/*
 * Sets the Unity quality level to index 1 of the project's quality levels at startup.
 */
using strange.extensions.command.impl;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class DecideQualityCommand : Command
    {
        public override void Execute()
        {
            QualitySettings.SetQualityLevel(1);
        }
    }
}
