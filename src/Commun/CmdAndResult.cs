/*
 * Pairs a command string with its result text; CreateNew sets the command and leaves the result
 * empty.
 */
using System;


namespace XSpliteS.Commun
{
    class CmdAndResult
    {
        public String cmd = "";
        public String result = "";

        public static CmdAndResult CreateNew(String cmdStr)
        {
            CmdAndResult cmdAndResult = new CmdAndResult() { cmd = cmdStr, result = "" };
            return cmdAndResult;
        }
    };
};
