/*
 * Exposes the LocID and text of a serialized LocalizedText, passing every read and write straight
 * through to it.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
   public class TextExt : Extension
   {
      #region Fields
      [SerializeField]
      LocalizedText m_text;
      #endregion
      #region Properties
      public LocID LocID
      { 
         get { return(m_text.LocID); } 
         set { m_text.LocID = value; } 
      }
      #endregion
      #region Properties
      public string Text
      { 
         get { return(m_text.Text); } 
         set { m_text.Text = value; } 
      }
      #endregion
   }
}
