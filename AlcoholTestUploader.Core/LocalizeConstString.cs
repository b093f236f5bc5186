/*
 * Defines the localization keys used across the views and turns a key into display text. Each
 * constant's value equals its own name, so a key such as LoginTitle is both its identifier and the
 * string passed to ToLocalizeString. That extension method resolves an ILocalizeService from the
 * shared container on first use, caches it in a static field, and hands each key to it. When no
 * service can be had, the key comes back wrapped in brackets.
 */
using AlcoholTestUploader.Core.Interfaces;
using Calroren.Common;
using System;

namespace AlcoholTestUploader.Core
{
    /// <summary>
    /// Static so that ToLocalizeString works as an extension on any string, e.g.
    /// LocalizeConstString.LoginTitle.ToLocalizeString().
    /// </summary>
    public static class LocalizeConstString
    {
        /// <summary>
        /// The values are the lookup keys handed to the service, so changing a value changes which
        /// entry is looked up, while renaming only the constant does not.
        /// </summary>
        public const string ApplicationTitle = "ApplicationTitle";


        public const string DataUploadViewTitle = "DataUploadViewTitle";
        public const string DataHistoryViewTitle = "DataHistoryViewTitle";
        public const string BurnParmatersViewTitle = "BurnParmatersViewTitle";
        public const string AboutViewTitle = "AboutViewTitle";
        public const string LoginTitle = "LoginTitle";
        public const string ChangePasswordTitle = "ChangePasswordTitle";
        public const string ChangePasswordFailed = "ChangePasswordFailed";
        public const string ConfirmPasswordFailed = "ConfirmPasswordFailed";
        public const string ResetUserPassword = "ResetUserPassword";
        public const string ResetUserPasswordQuestionContent = "ResetUserPasswordQuestionContent";
        public const string ResetUserPasswordSuccess = "ResetUserPasswordSuccess";
        public const string LoginFailed = "LoginFailed";
        public const string PasswordTitle = "PasswordTitle";
        public const string CancelButton = "CancelButton";
        public const string OldPasswordLabel = "OldPasswordLabel";
        public const string NewPasswordLabel = "NewPasswordLabel";
        public const string ConfirmNewPasswordLabel = "ConfirmNewPasswordLabel";

        #region DataUploadViewModel
        /// <summary>
        /// These sit under the DataUploadViewModel region although several concern password
        /// changes; a region is only a grouping and has no effect on lookup.
        /// </summary>
        public const string ChangePasswordSuccessTitle = "ChangePasswordSuccessTitle";
        public const string ChangePasswordFailedTitle = "ChangePasswordFailedTitle";
        public const string ChangePasswordFailedOldPasswordError = "ChangePasswordFailedOldPasswordError";
        public const string SetOperationSuccessed = "SetOperationSuccessed";
        public const string SetOperationFailed = "SetOperationFailed";
        public const string AvliableComPortLabel = "AvliableComPortLabel";
        public const string ProtocolTypeLabel = "ProtocolTypeLabel";
        public const string StartUploadButtonText = "StartUploadButtonText";
        public const string StopUploadButtonText = "StopUploadButtonText";
        public const string NoDataToBeTansferMessageTitle = "NoDataToBeTansferMessageTitle";
        public const string NoDataToBeTansferMessageContent = "NoDataToBeTansferMessageContent";
        public const string UploadCompleteMessageTitle = "UploadCompleteMessageTitle";
        public const string UploadCompleteMessageContent = "UploadCompleteMessageContent";
        public const string UploadingText = "UploadingText";
        public const string SerailNumberLabel = "SerailNumberLabel";
        public const string ProgressDetailText = "ProgressDetailText";
        public const string ProgressDetailWithTotalText = "ProgressDetailWithTotalText";
        public const string ConnectingMessage = "ConnectingMessage";
        public const string ExportToExcelButtonTitle = "ExportToExcelButtonTitle";
        public const string ExportToPdfButtonTitle = "ExportToPdfButtonTitle";
        public const string ProtocolErrorTitle = "ProtocolErrorTitle";
        public const string ProtocolErrorContent = "ProtocolErrorContent";
        public const string DownLoadingImages = "DownLoadingImages";
        public const string DownLoadingImagesDetail = "DownLoadingImagesDetail";
        public const string AppendentImagesButton = "AppendentImagesButton";
        #endregion

        #region DataUploadView

        /// <summary>
        /// Keys for the data upload grid's column headers.
        /// </summary>
        public const string GridDataIndexHeader = "GridDataIndexHeader";
        public const string GridDataIdHeader = "GridDataIdHeader";
        public const string GridDeviceNumberHeader = "GridDeviceNumberHeader";
        public const string GridCarNumberHeader = "GridCarNumberHeader";
        public const string GridDrivingLicenseNumberHeader = "GridDrivingLicenseNumberHeader";
        public const string GridTestTimeHeader = "GridTestTimeHeader";
        public const string GridAlcoholLevelHeader = "GridAlcoholLevelHeader";
        public const string GridUnitHeader = "GridUnitHeader";
        public const string GridTemperatureHeader = "GridTemperatureHeader";
        public const string GridTestResultHeader = "GridTestResultHeader";
        public const string GridPolicOfDutyHeader = "GridPolicOfDutyHeader";
        public const string GridLatitudeHeader = "GridLatitudeHeader";
        public const string GridLongitudeHeader = "GridLongitudeHeader";
        public const string GridImageHeader = "GridImageHeader";
        #endregion

        #region Operation Result Error String
        /// <summary>
        /// Connection failure keys are named in pairs, a short title and a matching Detail text,
        /// except ConnectDeviceTiemOutDetail, which has no TiemOut title of its own beside
        /// ConnectDeviceFailed.
        /// </summary>
        public const string ConnectDeviceFailed = "ConnectDeviceFailed";
        public const string ConnectDeviceTiemOutDetail = "ConnectDeviceTiemOutDetail";
        public const string ConnectDeviceOccpuy = "ConnectDeviceOccpuy";
        public const string ConnectDeviceOccpuyDetail = "ConnectDeviceOccpuyDetail";
        public const string ConnectDeviceLostConnect = "ConnectDeviceLostConnect";
        public const string ConnectDeviceLostConnectDetail = "ConnectDeviceLostConnectDetail";
        public const string ConnectDeviceClosed = "ConnectDeviceClosed";
        public const string ConnectDeviceClosedDetail = "ConnectDeviceClosedDetail";
        #endregion
        #region Burn Parmaters Operation

        /// <summary>
        /// Load and Set keys mirror each other for serial number, IP address, port and device time;
        /// LoadParamtersCalDate has no Set counterpart.
        /// </summary>
        public const string LoadButtonTitle = "LoadButtonTitle";
        public const string SetBlueToothMasterModeButtonTitle = "SetBlueToothMasterModeButtonTitle";
        public const string LoadParamters = "LoadParamters";
        public const string SetParamters = "SetParamters";
        public const string LoadParamtersSerialNumber = "LoadParamtersSerialNumber";
        public const string LoadParamtersIpAddress = "LoadParamtersIpAddress";
        public const string LoadParamtersIpPort = "LoadParamtersIpPort";
        public const string LoadParamtersDeviceTime = "LoadParamtersDeviceTime";
        public const string SetParamtersSerialNumber = "SetParamtersSerialNumber";
        public const string SetParamtersIpAddress = "SetParamtersIpAddress";
        public const string SetParamtersIpPort = "SetParamtersIpPort";
        public const string SetParamtersDeviceTime = "SetParamtersDeviceTime";
        public const string LoadParamtersCalDate = "LoadParamtersCalDate";
        public const string NotSupportSetBlueToothMasterMode = "NotSupportSetBlueToothMasterMode";
        #endregion

        public const string InvalidOperation = "InvalidOperation";
        public const string ParmaterInvalid = "ParmaterInvalid";
        public const string OperationFaild = "OperationFaild";

        /// <summary>
        /// Cached service. It stays null until a resolution succeeds, so every call retries the
        /// container lookup while it is null.
        /// </summary>
        private static ILocalizeService _localizeService = null;

        /// <summary>
        /// Returns the service's text for source, or source wrapped in brackets when no service is
        /// available or the service returns null; a null source with no service gives [].
        /// </summary>
        public static string ToLocalizeString(this String source)
        {
            // Only the first successful resolution is kept; later calls skip the container
            // entirely.
            if (_localizeService == null)
            {
                // Asks for an instance only when a registration for ILocalizeService exists;
                // otherwise the cache stays null and the bracket fallback is used.
                if (SampleInjectorContainerManager.Container.GetRegistration(typeof(ILocalizeService)) != null)
                {
                    // Any exception from creating the instance is swallowed, so this call returns
                    // the fallback and the next call tries the container again.
                    try
                    {
                        _localizeService = SampleInjectorContainerManager.Container.GetInstance<ILocalizeService>();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // Worked example: with no service, LoginTitle.ToLocalizeString() returns [LoginTitle];
            // the null-conditional call together with ?? also covers a service that returns null
            // for the key.
            return _localizeService?.GetLocalizeString(source) ?? "[" + source + "]";
        }
    }
}
