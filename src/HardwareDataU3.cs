using System;

/// <summary>
/// Reads the U3 device that the program runs from, through the variables that the U3 launcher
/// sets, and the host it is plugged into.
/// </summary>
internal sealed class HardwareDataU3
{
    private string _volumeId;
    private string _physicalDriveId;
    private string _extraInfo;
    private string _hostId;

    public void FetchInformation()
    {
        _volumeId = Environment.GetEnvironmentVariable("U3_DEVICE_SERIAL");
        _physicalDriveId = Environment.GetEnvironmentVariable("U3_DEVICE_PATH");
        _extraInfo = Environment.GetEnvironmentVariable("U3_DEVICE_VENDOR") + "|" +
                     Environment.GetEnvironmentVariable("U3_DEVICE_PRODUCT");
        _hostId = Environment.MachineName;
    }

    public string GetU3VolumeIdToHash()
    {
        return HardwareDataWin.ToHash(_volumeId);
    }

    public string GetU3PhysicalDriveIdToHash()
    {
        return HardwareDataWin.ToHash(_physicalDriveId);
    }

    public string GetU3ExtraInfoToHash()
    {
        return HardwareDataWin.ToHash(_extraInfo);
    }

    public string GetU3HostIdToHash()
    {
        return HardwareDataWin.ToHash(_hostId);
    }

    public string GetU3HostIdToString()
    {
        return _hostId;
    }
}
