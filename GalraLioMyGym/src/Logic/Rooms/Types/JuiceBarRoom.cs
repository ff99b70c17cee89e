/*
 * Juice bar room that spawns juicers. Auto-fill compares current clients with the smaller of
 * autoFillUpRoomLimit and the maximum clients, while admission compares entered clients with the
 * maximum.
 */
using System;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Persons;

namespace GalraLio.MyGym.Logic.Rooms.Types
{
	public class JuiceBarRoom : Room
	{
		[Inject]
		public LogicJuiceBar LogicJuiceBar { get; set; }

		public JuiceBarRoom(IRoomSetupDataInfo rsdi, RoomData data) : base(rsdi, data)
		{
		}

		public override bool NeedsPersonAutoFillUp()
		{
			var rsdi = SetupData;

			return rsdi.autoFillUpRoomLimit > 0 && LogicJuiceBar.GetCurrentClientsCount() <
			       Math.Min(rsdi.autoFillUpRoomLimit, LogicJuiceBar.GetMaxClientsCount());
		}

		public override bool NeedsPerson()
		{
			return LogicJuiceBar.GetEnteredClientsCount() < LogicJuiceBar.GetMaxClientsCount();
		}

		public override void Spawn(Person.EntranceMode mode)
		{
			PersonManager.CreateJuicer(RoomType.JuiceBar, mode);
		}
	}
}
