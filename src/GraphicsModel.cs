/*
 * Holds the saved graphics options in private fields, each with a getter and a setter. The
 * constructor and ResetGraphicsSettings fill the defaults, and UpgradeModel copies every field
 * from a save of another version. ModelManager writes private fields by their names, so renaming a
 * field changes its key in the saved JSON.
 */
using System;

/// <summary>
/// Saved graphics options. Quality level is a QualitySettings index, texture resolution a
/// masterTextureLimit (0 full to 2 quarter), shadow mode 0 all, 1 hard only, 2 off, and
/// anti-aliasing an index into { 0, 2, 4, 8 } samples. MaxQueuedFrames true means one frame.
/// </summary>
[Serializable]
public class GraphicsModel : SaveModel
{
   public const string ID = "GraphicsOptionsModel";

   private bool fullscreenMode;
   private bool vSync;
   private bool ssao;
   private bool bloom;
   private bool anisotropicFiltering;
   private bool maxQueuedFrames;
   private int qualityLevel;
   private int textureResolution;
   private int shadowMode;
   private int antiAliasing;

   public GraphicsModel()
   {
      // ModelManager uses a save directly only when its version equals this number; raising it
      // sends every older save through UpgradeModel.
      version = 1;

      // A fresh model, which ModelManager keeps when no file exists, carries these defaults.
      ResetGraphicsSettings();
   }

   public void ResetGraphicsSettings()
   {
      fullscreenMode = true;
      vSync = true;
      ssao = true;
      bloom = true;
      anisotropicFiltering = true;
      maxQueuedFrames = false;
      // Quality level 3 is a QualitySettings index.
      qualityLevel = 3;
      textureResolution = 0;
      shadowMode = 0;
      // Anti-aliasing 2 indexes { 0, 2, 4, 8 }, so the default is 4 samples.
      antiAliasing = 2;
   }

   public bool GetFullscreenMode()
   {
      return fullscreenMode;
   }

   public bool GetVSync()
   {
      return vSync;
   }

   public bool GetSSAO()
   {
      return ssao;
   }

   public bool GetBloom()
   {
      return bloom;
   }

   public bool GetAnisotropicFiltering()
   {
      return anisotropicFiltering;
   }

   public bool GetMaxQueuedFrames()
   {
      return maxQueuedFrames;
   }

   public int GetQualityLevel()
   {
      return qualityLevel;
   }

   public int GetTextureResolution()
   {
      return textureResolution;
   }

   public int GetShadowMode()
   {
      return shadowMode;
   }

   public int GetAntiAliasing()
   {
      return antiAliasing;
   }

   public void SetFullscreenMode(bool value)
   {
      fullscreenMode = value;
   }

   public void SetVSync(bool value)
   {
      vSync = value;
   }

   public void SetSSAO(bool value)
   {
      ssao = value;
   }

   public void SetBloom(bool value)
   {
      bloom = value;
   }

   public void SetAnisotropicFiltering(bool value)
   {
      anisotropicFiltering = value;
   }

   public void SetMaxQueuedFrames(bool value)
   {
      maxQueuedFrames = value;
   }

   public void SetQualityLevel(int value)
   {
      qualityLevel = value;
   }

   public void SetTextureResolution(int value)
   {
      textureResolution = value;
   }

   public void SetShadowMode(int value)
   {
      shadowMode = value;
   }

   public void SetAntiAliasing(int value)
   {
      antiAliasing = value;
   }

   public override void UpgradeModel(SaveModel oldVersion)
   {
      // ModelManager deserialises the save as the fresh model's own type, so this cast meets a
      // GraphicsModel; the values are copied unchanged, without any conversion between versions.
      GraphicsModel old = (GraphicsModel)oldVersion;
      fullscreenMode = old.GetFullscreenMode();
      vSync = old.GetVSync();
      ssao = old.GetSSAO();
      bloom = old.GetBloom();
      anisotropicFiltering = old.GetAnisotropicFiltering();
      maxQueuedFrames = old.GetMaxQueuedFrames();
      qualityLevel = old.GetQualityLevel();
      textureResolution = old.GetTextureResolution();
      shadowMode = old.GetShadowMode();
      antiAliasing = old.GetAntiAliasing();
   }
}
