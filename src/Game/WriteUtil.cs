using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading.Tasks;

namespace Game
{
	/* Saving: the save and generation threads, never null. A save file is a plain header (ReadUtil.ReadHeader)
	 * and then, compressed while the player's data is obfuscated, every GameState field that a game changes by name, each value with its length
	 */
	static class WriteUtil
	{
		public const string VERSION = "v0.130";
		public const string MAGIC = "CORVETTE";

		// The menu's own state and what refers to loaded resources: not part of a cosmos
		public static readonly HashSet<string> NOT_SAVED = new HashSet<string> {
			"menuSystem", "menuPlanet", "cosmosInfos", "highlightedCosmos", "windowScale", "displayMenuHelp", "justGenerated",
			"cosmosNameJustUsed", "desiredCosmosName", "cosmosReadout", "currentDatabasePage", "databasePlanet3dRles", "pirateDatabasePlanet3dRles"
		};

		public static Task saveThread = Task.CompletedTask;
		public static Task generationThread = Task.CompletedTask;

		// A cold task writing GameState to the cosmos's save file: the caller starts it
		public static Task GetNewSaveThread()
		{
			return new Task(() => {
				// There are at most three tries. An InvalidOperationException on the first two
				// retries; on the third it falls to the warning below.
				for (int attempt = 1; ; attempt++)
				{
					try
					{
						Save();
						return;
					}
					catch (InvalidOperationException) when (attempt < 3)
					{
						// the game changed a list while it was written (autosave): again
					}
					catch (Exception e)
					{
						ProgramUtil.Warn(ProgramState.language.GetText("saveFailed", e.Message));
						return;
					}
				}
			});
		}

		// Generates a cosmos and saves it, on the generation thread
		public static Task GetNewGenerationThread(string name, bool doggos)
		{
			return Task.Run(() => {
				CosmosGenerator.GenerateCosmos(name, doggos);
				CosmosGenerator.Log(ProgramState.language.GetText("logSaving", name));
				Save();
				CosmosGenerator.Log(ProgramState.language.GetText("logDone"));
				GameState.justGenerated = GameState.cosmosNameJustUsed = true;
			});
		}

		public static void Save()
		{
			Directory.CreateDirectory(ReadUtil.GetSavesDirectory());
			// The save is written to a .tmp file and moved over the real one only when complete,
			// so a failure part way leaves the previous save whole.
			string path = ReadUtil.GetPath(GameState.cosmosName), temporary = path + ".tmp";
			using (var file = new BinaryWriter(File.Create(temporary)))
			{
				file.Write(MAGIC);
				file.Write(VERSION);
				file.Write(DateTime.Now.Ticks);
				file.Write(GameState.doggos);
				file.Write(GameState.cosmosName);
				// The inner writer is disposed first so the GZip stream writes its end. The header
				// above is never compressed.
				using (var writer = new BinaryWriter(ProgramState.obfuscatePlayerData ? new GZipStream(file.BaseStream, CompressionLevel.Fastest) : file.BaseStream))
					WriteFields(writer);
			}
			File.Move(temporary, path, true);
		}

		// Each saved GameState field by name, with its value's length; an empty name ends them
		private static void WriteFields(BinaryWriter writer)
		{
			foreach (FieldInfo field in typeof(GameState).GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				if (NOT_SAVED.Contains(field.Name) || field.IsLiteral || field.FieldType == typeof(object))
					continue;
				// Each value goes to its own buffer first. A value that throws
				// NotSupportedException leaves no partial bytes in the file and is skipped whole.
				var value = new MemoryStream();
				try
				{
					var valueWriter = new BinaryWriter(value);
					// A fresh table for each field, so shared references are kept only within one
					// field's value.
					Write(valueWriter, field.GetValue(null), field.FieldType, new Dictionary<object, int>(ReferenceEqualityComparer.Instance));
					valueWriter.Flush();
				}
				catch (NotSupportedException)
				{
					continue;
				}
				writer.Write(field.Name);
				writer.Write((int) value.Length);
				writer.Write(value.ToArray());
			}
			// An empty name, one zero length byte, ends the fields.
			writer.Write("");
		}

		// GameState as the program started, before any game: what a new game starts from
		public static void ResetGameState()
		{
			ReadUtil.ReadFields(new BinaryReader(new MemoryStream(defaults)));
		}

		private static byte[] Snapshot()
		{
			var stream = new MemoryStream();
			WriteFields(new BinaryWriter(stream));
			return stream.ToArray();
		}

		public static void Delete(CosmosInfo cosmos)
		{
			File.Delete(cosmos.Path);
		}

		// Reference values start with -1 (null), -2 (new) or the index of a value already written (shared reference)
		private static void Write(BinaryWriter writer, object value, Type type, Dictionary<object, int> written)
		{
			if (type.IsEnum)
			{
				type = Enum.GetUnderlyingType(type);
				value = Convert.ChangeType(value, type);
			}
			if (type.IsPrimitive)
			{
				WritePrimitive(writer, value);
				return;
			}
			if (!type.IsValueType)
			{
				if (value == null)
				{
					writer.Write(-1);
					return;
				}
				if (written.TryGetValue(value, out int index))
				{
					writer.Write(index);
					return;
				}
				writer.Write(-2);
				// The object is recorded before its contents are written, so a cycle back to it
				// writes its index instead of recursing forever. Indexes count up from 0 in the
				// order objects are first met.
				written[value] = written.Count;
			}
			if (value is string text)
				writer.Write(text);
			else if (value is Array array)
			{
				// Rank, then each length. A short[30,2] writes 2, 30, 2, then 120 raw bytes.
				writer.Write(array.Rank);
				for (int i = 0; i < array.Rank; i++)
					writer.Write(array.GetLength(i));
				Type element = type.GetElementType();
				if (element.IsPrimitive)
				{
					byte[] bytes = new byte[Buffer.ByteLength(array)];
					Buffer.BlockCopy(array, 0, bytes, 0, bytes.Length);
					writer.Write(bytes);
				}
				else
					foreach (object item in array)
						Write(writer, item, element, written);
			}
			else if (value is IList list)
			{
				writer.Write(list.Count);
				foreach (object item in list)
					Write(writer, item, type.GetGenericArguments()[0], written);
			}
			else if (type.Namespace != null && type.Namespace.StartsWith("Game"))
				foreach (FieldInfo field in GetFields(type))
					Write(writer, field.GetValue(value), field.FieldType, written);
			else
				throw new NotSupportedException(type.Name);
		}

		private static void WritePrimitive(BinaryWriter writer, object value)
		{
			switch (value)
			{
				case bool v: writer.Write(v); break;
				case byte v: writer.Write(v); break;
				case sbyte v: writer.Write(v); break;
				// A char is written as two bytes, not in BinaryWriter's UTF-8 form.
				case char v: writer.Write((ushort) v); break;
				case short v: writer.Write(v); break;
				case ushort v: writer.Write(v); break;
				case int v: writer.Write(v); break;
				case uint v: writer.Write(v); break;
				case long v: writer.Write(v); break;
				case ulong v: writer.Write(v); break;
				case float v: writer.Write(v); break;
				case double v: writer.Write(v); break;
				default: throw new NotSupportedException(value.GetType().Name);
			}
		}

		public static FieldInfo[] GetFields(Type type)
		{
			return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		}

		/// <summary>
		/// Must stay below NOT_SAVED. Static initialisers run in textual order, and Snapshot reads
		/// that set through WriteFields.
		/// </summary>
		private static readonly byte[] defaults = Snapshot();
	}
}
