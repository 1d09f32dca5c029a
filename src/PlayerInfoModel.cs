/*
 * Keeps the player's user name and integer role as a serializable save model. A new instance
 * starts with an empty name and role 0, and UpgradeModel copies both fields from an older saved
 * instance.
 */
using UnityEngine;
using System;

[System.Serializable]
public class PlayerInfoModel : SaveModel
{
   public const string ID = "PlayerInfoModel";

   private string userName;
   private int userRole;

   public PlayerInfoModel()
   {
      version = 1;

      userName = "";
      userRole = 0;
   }

   public int GetUserRole()
   {
      return userRole;
   }

   public string GetUserName()
   {
      return userName;
   }

   public void SetUserName(string value)
   {
      userName = value;
   }

   public void SetUserRole(int value)
   {
      userRole = value;
   }

   public bool HasUsername()
   {
      // Only the exact empty string counts as no name, so a name of " " returns true, and so does
      // a null name.
      return userName != string.Empty; 
   }

   public override void UpgradeModel(SaveModel oldVersion)
   {
      userName = ((PlayerInfoModel)(oldVersion)).GetUserName();
      userRole = ((PlayerInfoModel)(oldVersion)).GetUserRole();
   }
}
