/*
 * Transfers to the room named "Club" by giving that name to the shared room-transition command.
 */
using UnityEngine;
using UnityEngine.Events;
using strange.extensions.command.impl;
using GalraLio.MyGym.Presentation.Base;
using Object = UnityEngine.Object;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
	public class TransferToClubCommand : TransferToRoomCommand
	{
		protected override string RoomName => "Club";
	}
}
