using IOModule;

namespace LANNOTRA
{
    /// <summary>The GPS module's commands.</summary>
    public static class Protocol
    {
        public static readonly string assemName = typeof(Protocol).Assembly.GetName().Name;
        public static readonly string assemVer = typeof(Protocol).Assembly.GetName().Version.ToString();

        /// <summary>
        /// #AA: "!AAhhmmss.sss,ddmm.mmmm,N,dddmm.mmmm,E,P,S". Returns 0 for a valid answer; otherwise
        /// nonzero, the ref values left as they were.
        /// </summary>
        public static short Get_GPS_Data(CIO io, ref CmdDebug cmd, ref string utc, ref string ns, ref string lat,
            ref string ew, ref string lng, ref string posInd, ref short satellites)
        {
            short ret = io.Send(ref cmd, "#" + io.AA);
            if (ret != 0) return ret;
            string[] f = cmd.Answer.Substring(3).Split(',');
            short count;
            if (f.Length != 7 || !short.TryParse(f[6], out count)) return cmd.Result = 1;
            utc = f[0];
            lat = f[1];
            ns = f[2];
            lng = f[3];
            ew = f[4];
            posInd = f[5];
            satellites = count;
            return 0;
        }

        /// <summary>#AA4: the module's date, "DDMMYY".</summary>
        public static short Get_GPS_Date(CIO io, ref CmdDebug cmd, ref string date)
        {
            short ret = io.Send(ref cmd, "#" + io.AA + "4");
            if (ret == 0) date = cmd.Answer.Substring(3);
            return ret;
        }

        /// <summary>$AAD: the module takes its date from the GPS.</summary>
        public static short UpdateGPSDate(CIO io, ref CmdDebug cmd)
        {
            return io.Send(ref cmd, "$" + io.AA + "D");
        }
    }
}

namespace Protocol
{
    /// <summary>The DI counter commands of DIO modules.</summary>
    public static class DIOProtocol
    {
        public static short ReadDICnt(CIO io, ref CmdDebug cmd, short ch, ref uint count)
        {
            short ret = io.Send(ref cmd, "#" + io.AA + ch.ToString());
            if (ret != 0) return ret;
            return uint.TryParse(cmd.Answer.Substring(3), out count) ? (short)0 : (cmd.Result = 1);
        }

        public static short ClearDICnt(CIO io, ref CmdDebug cmd, short ch)
        {
            return io.Send(ref cmd, "$" + io.AA + "C" + ch.ToString());
        }
    }
}
