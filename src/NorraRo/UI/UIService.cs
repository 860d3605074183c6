/*
 * Ten public static IUIFlowObject fields, one per screen or popup, the values UIFlow's Enter and
 * Replace take; each is null until assigned, and nothing here assigns or checks them.
 */
using BicUtil.UIFlow;

namespace NorraRo.UI
{
    /// <summary>
    /// The screens and popups of the scene, set by UIManager.Awake.
    /// </summary>
    public static class UIService
    {
        public static IUIFlowObject OpeningUI;
        public static IUIFlowObject InGameUI;
        public static IUIFlowObject HandShopPopup;
        public static IUIFlowObject TableShopPopup;
        public static IUIFlowObject QuestPopup;
        public static IUIFlowObject PausePopup;
        public static IUIFlowObject FacebookPopup;
        public static IUIFlowObject ReviewPopup;
        public static IUIFlowObject ExitPopup;
        public static IUIFlowObject RankingPopup;
    }
}
