/*
 * Base class for versioned workbook migrations. A subclass passes its version string, ShouldApply
 * compares that version with the workbook's version, and Execute performs the change.
 */
using System;

namespace MimeRo.Migration
{
    public abstract class Migration
    {
        public readonly Version version;

        protected Migration(string migrationVersion)
        {
            this.version = new Version(migrationVersion);
        }

        public bool ShouldApply(Version workbookVersion)
        {
            // CompareTo returns 1 only when this migration's version is newer. For example, 1.8.0
            // against a workbook at 1.2.0 applies, while an equal version does not.
            return version.CompareTo(workbookVersion) == 1;
        }

        public abstract void Execute();
    }
}
