/*
 * Runs platform-specific setup on each construction, chosen by the static platformType, then
 * passes itself to NorvitiaIapSystem if that instance exists. Only the desktop and web types do
 * visible work: InitPC instantiates the matching prefab from Globals.sceneLoad and keeps it across
 * scene loads.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.Purchasing;
using VoxelBusters.EssentialKit;
using VoxelBusters.CoreLibrary;

public class NorvitiaPlatform
{
    public enum PlatformType
    {
        iOS = 0,
        GooglePlay = 1,
        Amazon = 2,
        PC = 5,
        MacAppStore = 6,
        Web = 12,
        WindowsUniversal = 16,
        AmazonUnderground = 17,
        None = 100
    }

    /// <summary>
    /// Read by the constructor and by the network URL builders; changing it after construction does
    /// not rerun the init.
    /// </summary>
    public static PlatformType platformType = PlatformType.PC;

    public NorvitiaPlatform()
    {
        // AmazonUnderground matches no case, so it gets no init and no log; None only logs.
        switch (platformType)
        {
            case PlatformType.iOS:
                InitIOS();
                break;

            case PlatformType.GooglePlay:
            case PlatformType.Amazon:
                InitAndroid();
                break;

            case PlatformType.PC:
            case PlatformType.MacAppStore:
            case PlatformType.Web:
            case PlatformType.WindowsUniversal:
                InitPC();
                break;

            case PlatformType.None:
                Globals.Log("Wrong NorvitiaPlatform type.");
                break;

        }

        // IAP setup runs for every type, None included, whenever the instance exists.
        if (NorvitiaIapSystem.Instance != null)
        {
            NorvitiaIapSystem.Instance.Setup(this);
        }
    }

    private void InitIOS()
    {
    }

    private void InitAndroid()
    {

    }

    private void InitPC()
    {
        GameObject obj = null;

        // Each type instantiates its own prefab only if one is assigned; if none is, obj stays
        // null and nothing is created.
        if (platformType == PlatformType.MacAppStore)
        {
            if (Globals.sceneLoad.PrefabPlatformMacAppStore != null)
            {
                obj = Object.Instantiate(Globals.sceneLoad.PrefabPlatformMacAppStore);
            }
        }
        else if (platformType == PlatformType.PC)
        {
            if (Globals.sceneLoad.PrefabPlatformPc != null)
            {
                obj = Object.Instantiate(Globals.sceneLoad.PrefabPlatformPc);
            }
        }
        else if (platformType == PlatformType.WindowsUniversal)
        {
            if (Globals.sceneLoad.PrefabPlatformWindowsUniversal != null)
            {
                obj = Object.Instantiate(Globals.sceneLoad.PrefabPlatformWindowsUniversal);
            }
        }
        else if (platformType == PlatformType.Web)
        {
            if (Globals.sceneLoad.PrefabPlatformWeb != null)
            {
                obj = Object.Instantiate(Globals.sceneLoad.PrefabPlatformWeb);
            }
        }

        if (obj != null)
        {
            // Keeps the spawned platform object alive across scene loads.
            Object.DontDestroyOnLoad(obj);
        }
    }
}
