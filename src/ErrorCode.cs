/*
 * Turns a status code into display text for a language: the code's integer value becomes the key
 * looked up in the ErrCode section of that language's text file under the application path.
 */
using System;
using XSpliteS.Model;

namespace XSpliteS
{
    public static class ErrorCode
    {
        /// <summary>
        /// The language files are keyed by these integer values, not by the names, so renumbering a
        /// member changes which text it gets.
        /// </summary>
        public enum ErrorStatusCode
        {
            ErrorCode_ConnectOK   = 0,
            ErrorCode_ConnectFAIL   = 1,
            ErrorCode_DeviceCount = 2,
            ErrorCode_EDID_OK = 3,
            ErrorCode_EDID_FAIL = 4,
            ErrorCode_RESOLUTION_OK = 5,
            ErrorCode_RESOLUTION_FAIL = 6,
            ErrorCode_SET_OUTPUT_PARAM_OK = 7,
            ErrorCode_SET_OUTPUT_PARAM_Failed = 8,
            ErrorCode_SET_Device_IP_OK = 9,
            ErrorCode_SET_Device_IP_Failed = 10,
            ErrorCode_SET_Device_FRAME_OK = 11,
            ErrorCode_SET_Device_FRAME_Failed = 12,
            ErrorCode_SET_Angle_Empty = 13,
            ErrorCode_SET_Angle_Error = 14,
            ErrorCode_SET_Wall_H_Pos_Error = 15,
            ErrorCode_SET_Wall_V_Pos_Error = 16,
            ErrorCode_SET_Window_Left_Error = 17,
            ErrorCode_SET_Window_Top_Error = 18,
            ErrorCode_SET_Window_Width_Error = 19,
            ErrorCode_SET_Window_Height_Error = 20,
            ErrorCode_Change_Display_Mode_OK = 21,
            ErrorCode_Change_Display_Mode_FAIL = 22,
            ErrorCode_Tip_ForSaveScene         = 111,

            ErrorCode_OTHER = 255
        }

        public static string GetCodeStringById(string lang, ErrorStatusCode ErrId)
        {
            // For example, ErrorCode_EDID_FAIL gives the key "4".
            String errCodeInt = String.Format("{0}", (int)ErrId );
            String DLL_Return_error_code_string = "";

            String LanguageFile = Model.Global.App_path + "/Data/Language/" + lang + ".txt";
            // The empty string passed here is the default value handed to the reader along with
            // the section, key and file path.
            DLL_Return_error_code_string = UtilityDll.ReadIniData("ErrCode", errCodeInt, "", LanguageFile);

            return DLL_Return_error_code_string;
        }
    }
}
