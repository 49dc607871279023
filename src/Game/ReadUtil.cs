/*
 * Lists and loads saved games from one folder, which is the GAME_SAVES_DIR environment variable or
 * a folder under the user's profile. GetCosmosInfos reads only each file's header: a marker
 * string, a version, a save time in ticks, a flag and a display name. Load reads the header again,
 * resets GameState, checks whether the rest of the file is GZip-compressed, and hands the stream
 * to ReadFields. ReadFields reads named, length-prefixed records and sets matching public static
 * GameState fields through Read, which rebuilds each value's object graph by reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Game
{
	/* Loading: the saves folder, the saved cosmoses in it, and reading one back into GameState
	 */
	static class ReadUtil
	{
		public const string SAVES_DIR_VARIABLE = "GAME_SAVES_DIR";
		public const string SAVE_EXTENSION = ".cosmos";

		// GAME_SAVES_DIR, or ~/.corvette/saves
		public static string GetSavesDirectory()
		{
			string folder = Environment.GetEnvironmentVariable(SAVES_DIR_VARIABLE);
			// An empty value counts as unset, the same as a missing variable.
			if (string.IsNullOrEmpty(folder))
			{
				folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".corvette", "saves");
			}
			return folder;
		}

		public static bool GetAnyCosmos()
		{
			// Parses every file's header to answer, so a folder holding only unreadable files
			// gives false.
			return GetCosmosInfos().Length > 0;
		}

		// The file of a cosmos: its name with only letters, digits, '-' and '_'
		public static string GetPath(string cosmosName)
		{
			// "My Cosmos!" becomes "My_Cosmos_", so different names can map to the same file.
			string file = new string(cosmosName.Select(c => char.IsLetterOrDigit(c) || c == '-' || c == '_' ? c : '_').ToArray());
			return Path.Combine(GetSavesDirectory(), file + SAVE_EXTENSION);
		}

		// The saved cosmoses, the newest first; unreadable files are left out
		public static CosmosInfo[] GetCosmosInfos()
		{
			string folder = GetSavesDirectory();
			// A missing folder gives an empty list and is not created here.
			if (!Directory.Exists(folder))
				return new CosmosInfo[0];
			var infos = new List<CosmosInfo>();
			foreach (string path in Directory.GetFiles(folder, "*" + SAVE_EXTENSION))
			{
				// Only the listed exception types skip a file; any other exception still escapes.
				try
				{
					using (var reader = new BinaryReader(File.OpenRead(path)))
						infos.Add(ReadHeader(reader, path));
				}
				catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException || e is FormatException || e is ArgumentException)
				{
				}
			}
			// Ticks is the save time from the header, so a larger value means newer.
			return infos.OrderByDescending(info => info.Ticks).ToArray();
		}

		private static CosmosInfo ReadHeader(BinaryReader reader, string path)
		{
			// The fields must be read in the writer's order; a wrong first string throws
			// InvalidDataException, which GetCosmosInfos skips.
			if (reader.ReadString() != WriteUtil.MAGIC)
				throw new InvalidDataException(path);
			var info = new CosmosInfo { Version = reader.ReadString(), Ticks = reader.ReadInt64(), Doggos = reader.ReadBoolean(), PrettyName = reader.ReadString(), Path = path };
			// Ticks outside DateTime's range throw ArgumentOutOfRangeException, an
			// ArgumentException that the listing also skips.
			info.PrettyDate = new DateTime(info.Ticks).ToString("yyyy-MM-dd HH:mm");
			return info;
		}

		// Puts the saved GameState back; fields the file lacks keep their values
		public static void Load(CosmosInfo cosmos)
		{
			using (var file = new BinaryReader(File.OpenRead(cosmos.Path)))
			{
				// The header is read only to move the stream past it, and its result is dropped.
				ReadHeader(file, cosmos.Path);
				// Resetting first means fields missing from the file hold reset values, not the
				// previous game's.
				WriteUtil.ResetGameState();
				// saved with the obfuscation, the fields start with GZip's first byte; without, with the first name's length (cosmosName: 10)
				Stream fields = file.BaseStream;
				// 0x1f is the first byte of GZip data; the byte is only peeked, and the next line
				// steps back over it.
				bool compressed = fields.ReadByte() == 0x1f;
				fields.Position--;
				using (var reader = new BinaryReader(compressed ? new GZipStream(fields, CompressionMode.Decompress) : fields))
					ReadFields(reader);
			}
		}

		public static void ReadFields(BinaryReader reader)
		{
			// An empty name ends the list; a file that ends without one throws
			// EndOfStreamException.
			for (string name = reader.ReadString(); name.Length > 0; name = reader.ReadString())
			{
				// The bytes are read even for skipped fields, so the next name stays aligned.
				byte[] bytes = reader.ReadBytes(reader.ReadInt32());
				FieldInfo field = typeof(GameState).GetField(name, BindingFlags.Public | BindingFlags.Static);
				// Each field gets a fresh back-reference list, so tags never point into another
				// field.
				if (field != null && !WriteUtil.NOT_SAVED.Contains(name))
					field.SetValue(null, Read(new BinaryReader(new MemoryStream(bytes)), field.FieldType, new List<object>()));
			}
		}

		private static object Read(BinaryReader reader, Type type, List<object> read)
		{
			Type primitive = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
			if (primitive.IsPrimitive)
			{
				object value = ReadPrimitive(reader, primitive);
				return type.IsEnum ? Enum.ToObject(type, value) : value;
			}
			if (!type.IsValueType)
			{
				// Tag -1 means null, 0 or more is an index into read, and any other negative value
				// means a new object follows; value types carry no tag.
				int tag = reader.ReadInt32();
				if (tag == -1)
					return null;
				if (tag >= 0)
					return read[tag];
			}
			if (type == typeof(string))
			{
				string text = reader.ReadString();
				read.Add(text);
				return text;
			}
			if (type.IsArray)
			{
				// The rank comes first, then each length: an int[3,4] gives 2, 3, 4, then 48 bytes
				// of elements.
				int[] lengths = new int[reader.ReadInt32()];
				for (int i = 0; i < lengths.Length; i++)
					lengths[i] = reader.ReadInt32();
				Type element = type.GetElementType();
				Array array = Array.CreateInstance(element, lengths);
				// The array is registered before its elements, so an element can refer back to it.
				read.Add(array);
				if (element.IsPrimitive)
					Buffer.BlockCopy(reader.ReadBytes(Buffer.ByteLength(array)), 0, array, 0, Buffer.ByteLength(array));
				else
					for (int i = 0; i < array.Length; i++)
						array.SetValue(Read(reader, element, read), i);
				return array;
			}
			// Classes that are not lists skip their constructors and field initialisers, so every
			// field's value comes from the file.
			object result = type.IsValueType ? Activator.CreateInstance(type) : typeof(IList).IsAssignableFrom(type) ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
			// The object is registered before its contents are read, so cycles resolve to this
			// same instance.
			if (!type.IsValueType)
				read.Add(result);
			if (result is IList list)
			{
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
					list.Add(Read(reader, type.GetGenericArguments()[0], read));
			}
			else
				foreach (FieldInfo field in WriteUtil.GetFields(type))
					field.SetValue(result, Read(reader, field.FieldType, read));
			return result;
		}

		private static object ReadPrimitive(BinaryReader reader, Type type)
		{
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: return reader.ReadBoolean();
				case TypeCode.Byte: return reader.ReadByte();
				case TypeCode.SByte: return reader.ReadSByte();
				// A char is two raw bytes, not BinaryReader.ReadChar's UTF-8 decoding.
				case TypeCode.Char: return (char) reader.ReadUInt16();
				case TypeCode.Int16: return reader.ReadInt16();
				case TypeCode.UInt16: return reader.ReadUInt16();
				case TypeCode.Int32: return reader.ReadInt32();
				case TypeCode.UInt32: return reader.ReadUInt32();
				case TypeCode.Int64: return reader.ReadInt64();
				case TypeCode.UInt64: return reader.ReadUInt64();
				case TypeCode.Single: return reader.ReadSingle();
				case TypeCode.Double: return reader.ReadDouble();
				// IntPtr and UIntPtr are primitive but have TypeCode.Object, so they land here.
				default: throw new NotSupportedException(type.Name);
			}
		}
	}
}
