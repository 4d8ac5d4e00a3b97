/*
 * Applies saved audio and camera settings at start, writes the current ones back at shutdown, and
 * picks a graphics quality once when none is saved.
 */
namespace Landetor
{
	using System;
	using UnityEngine;

    public class SettingsManager : MonoBehaviour
    {
		public bool SupportsHighQualityGraphics
		{
			get
			{
				if (!SystemInfo.supportsComputeShaders)
					return false;

				//Temporary hack to get around graphical error on Mac OpenGL and
				//no OpenGL Compute shader support
				string deviceName = SystemInfo.graphicsDeviceVersion;
				if(deviceName.StartsWith("OpenGL"))
				{
					// The three characters after "OpenGL " are taken as the version, so "OpenGL
					// 4.1" yields "4.1". Since && binds before ||, every 3.x is rejected, as are
					// 4.0 to 4.2, while 4.5 continues.
					string version = deviceName.Substring(7, 3);
					if(version[0] == '3' || version[0] == '4' && (version[2] == '0' || version[2] == '1' || version[2] == '2'))
					{
						return false; //medium quality
					}
				}

				// Any operating system name containing "mac", in any case, also rules out high
				// quality.
				string OS = SystemInfo.operatingSystem.ToLowerInvariant();
				if(OS.Contains("mac"))
				{
					return false;
				}
				return true; //high quality
			}
		}

        public void Initialize()
        {
			DetermineGraphicsQuality();

			Game.Instance.AudioManager.Volume = GameData.Instance.Volume;
			Game.Instance.AudioManager.MusicVolume = GameData.Instance.MusicVolume;
			Game.Instance.AudioManager.SfxVolume = GameData.Instance.SfxVolume;
			Game.Instance.Simulation.CameraController.Brightness = GameData.Instance.Brightness;
			Game.Instance.Simulation.CameraController.Contrast = GameData.Instance.Contrast;
			Game.Instance.Simulation.CameraController.Gamma = GameData.Instance.Gamma;
        }

		public void Shutdown()
        {
			// Reverse of Initialize, copying the live values back into GameData.
			GameData.Instance.Volume = Game.Instance.AudioManager.Volume;
			GameData.Instance.MusicVolume = Game.Instance.AudioManager.MusicVolume;
			GameData.Instance.SfxVolume = Game.Instance.AudioManager.SfxVolume;
			GameData.Instance.Brightness = Game.Instance.Simulation.CameraController.Brightness;
			GameData.Instance.Contrast = Game.Instance.Simulation.CameraController.Contrast;
			GameData.Instance.Gamma = Game.Instance.Simulation.CameraController.Gamma;
        }

		public void DetermineGraphicsQuality()
		{
            // -1 is treated as not yet chosen; any other value is left alone.
            if (GameData.Instance.GraphicsQuality == -1)
            {
				GameData.Instance.GraphicsQuality = SupportsHighQualityGraphics ? 1 : 0;
            }
		}
	}
}
