/*
 * Three-part version numbers parsed from "major.minor.patch" strings and ordered field by field:
 * major first, then minor, then patch. UpdateNeeded compares only major and minor.
 */
namespace MimeRo.Migration {
	public class Version : System.IComparable 
	{
		public readonly int MajorVersion;
		public readonly int MinorVersion;
		public readonly int Patch;

		public Version(int majorVersion, int minorVersion, int patch)
		{
			this.MajorVersion = majorVersion;
			this.MinorVersion = minorVersion;
			this.Patch = patch;
		}

		public Version(string version)
		{
			if (version == null)
			{
				version = "1.0.10";
			}

			string[] versionSplit = version.Split('.');

			MajorVersion = int.Parse(versionSplit[0]);
			MinorVersion = int.Parse(versionSplit[1]);
			Patch = int.Parse(versionSplit[2]);
		}

		public int CompareTo(object obj)
		{
			var otherVersion = obj as Version;
			return CompareObject(otherVersion);
		}

		public override bool Equals(object obj)
		{
			var other = obj as Version;
			return other != null
				&& other.MajorVersion == MajorVersion
				&& other.MinorVersion == MinorVersion
				&& other.Patch == Patch;
		}

		public override int GetHashCode()
		{
			return MajorVersion * 100 + MinorVersion * 100 + Patch;
		}

		/// <summary>
		/// True when the other version has a higher major, or the same major and a higher minor.
		/// The patch is ignored: 1.4.0 against 1.4.2 gives false, 1.4.9 against 1.5.0 gives true.
		/// </summary>
		public bool UpdateNeeded(Version otherVersion)
		{
			if (this.MajorVersion < otherVersion.MajorVersion)
			{
				return true;
			}
			if (this.MajorVersion == otherVersion.MajorVersion && this.MinorVersion < otherVersion.MinorVersion)
			{
				return true;
			}
			return false;
		}

		public override string ToString()
		{
			return $"{MajorVersion}.{MinorVersion}.{Patch}";
		}

		public bool NewerThan(Version styleVersion)
		{
			var compareObject = CompareObject(styleVersion);
			return compareObject == 1;
		}

		/// <summary>
		/// Returns -1, 0 or 1 from this version's side. This 1.5.0 against 1.4.9 fails every check
		/// and falls through to 1, which is the only value NewerThan accepts.
		/// </summary>
		private int CompareObject(Version otherVersion)
		{
			if (otherVersion.MajorVersion > this.MajorVersion)
			{
				return -1;
			}
			if (otherVersion.MajorVersion == this.MajorVersion && otherVersion.MinorVersion > this.MinorVersion)
			{
				return -1;
			}
			if (otherVersion.MajorVersion == this.MajorVersion && otherVersion.MinorVersion == this.MinorVersion && otherVersion.Patch > this.Patch)
			{
				return -1;
			}
			if (otherVersion.MajorVersion == this.MajorVersion && otherVersion.MinorVersion == this.MinorVersion && otherVersion.Patch == this.Patch)
			{
				return 0;
			}
			return 1;
		}

	}
}
