/*
 * Maps a scenario's pattern to the StyleApplicator that draws it, and the caller then uses that
 * object for series, markers, shapes and ranges.
 */
namespace MimeRo.Standards.Pattern
{
    class PatternFactory
    {
        public static StyleApplicator GetPattern(Scenario scenario)
        {
            // Pattern.None, and any value without a case, gives null, so callers must handle a
            // missing applicator.
            switch (scenario.pattern)
            {
                case Scenario.Pattern.None:
                    return null;

                case Scenario.Pattern.SolidColorLighter:
                    return new SolidColor();

                case Scenario.Pattern.SolidColor:
                    return new SolidColor();

                // All three diagonal kinds share one class, which keeps the pattern value and
                // turns it into the matching Office pattern when drawing.
                case Scenario.Pattern.LightUpwardDiagonal:
                case Scenario.Pattern.DarkUpwardDiagonal:
                case Scenario.Pattern.WideUpwardDiagonal:
                    return new Patterned(scenario.pattern);

                case Scenario.Pattern.Empty:
                    return new Empty();
            }

            return null;
        }
    }
}
