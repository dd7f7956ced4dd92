/*
 * Base type for XML-serialized game logs; XmlInclude lets the serializer handle the three derived
 * log types. Serialize(logType) wraps the overload and logs any exception instead of throwing it.
 * The overload stamps GameNumber, then writes this object into the loaded save game's folder under
 * the file name mapped from logType.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;


namespace SiegeLog
{
	[Serializable]
	[XmlInclude(typeof(BastionLog))]
	[XmlInclude(typeof(AutoBalancerLog))]
	[XmlInclude(typeof(CraftingLog))]
	public class SaveLog
	{
		public int GameNumber;
		
		protected static Dictionary<SaveLogType, string> _fileNames = new Dictionary<SaveLogType, string>
		{
			{SaveLogType.Bastion, "Bastion.xml"},
			{SaveLogType.Crafting, "Crafting.xml"},
			{SaveLogType.Autobalancer, "Autobalancer.xml"},
		};

		public void Serialize(SaveLogType logType) {
			try {
				Serialize(GameNumber, logType);
			} catch (Exception e) {
				Debug.LogErrorFormat("Can't save {0} log. It's ok if started from SiegeMainScene. {1}", logType, e.ToString());
			}
		}

		public virtual void Serialize(int gameNumber, SaveLogType logType) {
			GameNumber = gameNumber;
			string currentFolder = StaticTagFinder.SaveGameSystem.FileManager.GetCurrentlyLoadedGameDirectoryFolder;
			SiegeModSaver.Serialize(this, currentFolder, _fileNames[logType]);
		}
	}
}
