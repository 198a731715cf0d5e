/*
 * Holds string keys, one per constant, and each value is exactly the constant's own identifier in
 * upper case, such as "SCALECHARTS". The class has no access modifier, so as a top-level type it
 * is internal.
 */
namespace MimeRo.Constants
{
    class TutorialConstant
    {
        /// <summary>
        /// Because each value is a separate literal, renaming an identifier alone does not change
        /// its key; only editing the string does.
        /// </summary>
        internal const string WELCOME = "WELCOME";
        internal const string INSERTFIRSTCHART = "INSERTFIRSTCHART";
        internal const string FIRSTCHART = "FIRSTCHART";
        internal const string ABSOLUTEFORMAT = "ABSOLUTEFORMAT";
        internal const string STYLES = "STYLES";
        internal const string UPDATEVALUES = "UPDATEVALUES";
        internal const string INSERTTIMECHART = "INSERTTIMECHART";
        internal const string DIFFERENCEHIGHLIGHT = "DIFFERENCEHIGHLIGHT";
        internal const string SINGLEHIGHLIGHT = "SINGLEHIGHLIGHT";
        internal const string TIMEANDSTRUCTURE = "TIMEANDSTRUCTURE";
        /// <summary>
        /// The key is spelled "LOLIPOP" in both the identifier and the value, and a key built from
        /// any other spelling will not equal it.
        /// </summary>
        internal const string LOLIPOP = "LOLIPOP"; 
        internal const string LABELDENSITY = "LABELDENSITY"; 
        internal const string SCENARIOS = "SCENARIOS"; 
        internal const string PARTWHOLERESIZE = "PARTWHOLERESIZE"; 
        internal const string PARTWHOLESUPPRESS = "PARTWHOLESUPPRESS"; 
        internal const string INSERTMOVECHART = "INSERTMOVECHART"; 
        internal const string MOVECHART = "MOVECHART"; 
        internal const string INSERTEMBEDDEDCHART = "INSERTEMBEDDEDCHART"; 
        internal const string CALCULATEVARIANCES = "CALCULATEVARIANCES"; 
        internal const string RELATIVEVARIANCE = "RELATIVEVARIANCE"; 
        internal const string LIMITOUTLIERS = "LIMITOUTLIERS"; 
        internal const string NEGATIVEEXPLAINER = "NEGATIVEEXPLAINER"; 
        internal const string NEGATIVEISGOOD = "NEGATIVEISGOOD"; 
        internal const string SCALECHARTS = "SCALECHARTS"; 
        internal const string INSERTMULTIPLES = "INSERTMULTIPLES"; 
        internal const string MULTIPLES = "MULTIPLES"; 
        internal const string EXPORTTOPOWERPOINT = "EXPORTTOPOWERPOINT"; 
        internal const string WATERFALLBREAK = "WATERFALLBREAK";
    }
}
