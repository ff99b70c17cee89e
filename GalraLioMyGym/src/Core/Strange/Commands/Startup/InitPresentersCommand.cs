/*
 * Finds a PresenterSpawner in the loaded scenes and has it add its presenters, so one must already
 * exist when this command runs.
 */
using BridgeBinder;
using strange.extensions.command.impl;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class InitPresentersCommand : Command
    {
        public override void Execute()
        {
            Object.FindObjectOfType<PresenterSpawner>().AddPresenters();
        }
    }
}
