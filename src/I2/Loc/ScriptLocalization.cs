/*
 * Static access point for translated strings: Get forwards every option to
 * LocalizationManager.GetTranslation, and each property passes one fixed term to Get with the
 * default options, so the text follows the language current when the property is read.
 */
using UnityEngine;

namespace I2.Loc
{
	public static class ScriptLocalization
	{
		/// <summary>
		/// The defaults turn the RTL fix on and parameter substitution off, with no language
		/// override.
		/// </summary>
		public static string Get (string Term, bool FixForRTL=true, int maxLineLengthForRTL=0, bool ignoreRTLnumbers=true, bool applyParameters=false, GameObject localParametersRoot=null, string overrideLanguage=null)
		{
			return LocalizationManager.GetTranslation( Term, FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters, localParametersRoot, overrideLanguage);
		}
		
		public static string Tutorial_bumpedWall						{	get {return Get ("Tutorial_bumpedWall");}}
		public static string Tutorial_control1							{	get {return Get ("Tutorial_control1");}}
		public static string Tutorial_control3							{	get {return Get ("Tutorial_control3");}}
		public static string Tutorial_control2							{	get {return Get ("Tutorial_control2");}}
		public static string Tutorial_restoreWall						{	get {return Get ("Tutorial_restoreWall");}}
		public static string Tutorial_makeGold							{	get {return Get ("Tutorial_makeGold");}}
		public static string Tutorial_rotateBall						{	get {return Get ("Tutorial_rotateBall");}}
		public static string WallQuest									{	get {return Get ("WallQuest");}}
		public static string WallQuestSuccess							{	get {return Get ("WallQuestSuccess");}}
		
	}
}
