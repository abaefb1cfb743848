/*
 * Serializable data holders for one ranking entry and for one grid cell with a status.
 */
namespace landmine.pritevo.evdaza{
	#region info
	[System.Serializable]
	public class InfoRanking{
		public int Index;
		public string Name;
		public int Score;
	}
	[System.Serializable]
	public class InfoLandmine{
		public int X;
		public int Y;
		public int Status;
	}
	#endregion
}
