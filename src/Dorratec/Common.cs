//========================================
// ＳＥ音量を設定する(０〜１)
//========================================
using UnityEngine;

namespace Dorratec
{
    //========================================
    // All含むオプション系はここにあるぞ
    //========================================
    static class Common
    {

        /// <summary>
        /// Both volumes start at 0.5 and are held as static state for the whole process; nothing
        /// here saves them, and Sound_spawner reads the SE value only once, when it starts.
        /// </summary>
        private static float m_fSEVolume = 0.5f;				//ＳＥの音量
        private static float m_fBGMVolume = 0.5f;			//ＢＧＭの音量
		                                            
        //==================================================
        // SEの音量を取得する
        //==================================================
        public static float GetSEVolume()
        {
            // Always within 0 to 1, since both the initial value and the setters keep it there.
            return m_fSEVolume;
        }
        
        //==================================================
        // BGMの音量を取得する
        //==================================================
        public static float GetBGMVolume()
        {
            return m_fBGMVolume;
        }

        //==================================================
        // SEの音量を設定する
        //==================================================
        public static  void SetSEVolume(float fVol)
        {
            // Out-of-range input is clamped rather than rejected: 1.5 becomes 1 and -0.2 becomes
            // 0.
            m_fSEVolume = Mathf.Clamp(fVol, 0.0f, 1.0f);
        }

        //==================================================
        // BGMの音量を設定する
        //==================================================
        public static void SetBGMVolume(float fVol)
        {
            // Clamped the same way as the SE volume.
            m_fBGMVolume = Mathf.Clamp(fVol, 0.0f, 1.0f);
        }
    }
}
