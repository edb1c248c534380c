/*
 * Holds the GUIDs for the package, its command set and two tool windows' persistence slots; the
 * last two are not readonly, so CreateTool can take them by ref.
 */
using System;

namespace Vsip.GroveKit
{
	internal class GuidList
	{
		public static readonly Guid guidGroveKitPkg=new System.Guid("adde98b6-640c-42a9-bdd9-5aefc3d92c7f");

		public static readonly Guid guidGroveKitCmdSet=new System.Guid("c58b5dd7-249f-4813-86de-1006ac8227aa");

		public static Guid guidToolWindowPersistance=new Guid("259f89c1-94bc-49ed-90da-ea32abdd626f");
		public static Guid guidMemberViewWindowPersistance=new Guid("8A9E6134-0AE0-4e4b-95CB-FBD2BE44AD02");
	}
}
