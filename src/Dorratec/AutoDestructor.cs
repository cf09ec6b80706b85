/*
 * Removes effect objects once they have finished playing. On wake-up the component puts itself on
 * every descendant, so that each node can report whether it is still playing. Each frame IsAlive
 * walks the subtree, and when no animator or particle system in it is running, the object is
 * destroyed along with its children.
 */
using UnityEngine;

namespace Dorratec {
    //==================================================
    // ゲームオブジェクトが消滅設定を持っているか
    // エフェクト系につける
    //==================================================
    public class AutoDestructor : MonoBehaviour
    {

        public AutoDestructor()
        {
        }

        void Awake()
        {
            this.AddScript();
        }
        void Start()
        {

        }

        void Update()
        {
            if (!this.IsAlive())
            {
                Destroy(this.gameObject);
            }

        }
        //==================================================
        // 再帰的に一定オブジェクト以下にスクリプトを追加
        //==================================================
        public void AddScript()
        {
            if (!gameObject.GetComponent<AutoDestructor>())
            {
                gameObject.AddComponent<AutoDestructor>();
            }
            // Adding the component to a child also runs that child's Awake, which walks the
            // child's own subtree; the GetComponent checks keep any node from getting a second
            // copy.
            for (int i = 0; i < transform.childCount; i++)
            {
                AutoDestructor ad = transform.GetChild(i).GetComponent<AutoDestructor>();
                if (!ad)
                {
                    ad = transform.GetChild(i).gameObject.AddComponent<AutoDestructor>();
                }
                ad.AddScript();
            }

        }

        //==================================================
        // 生存フラグ
        //==================================================
        public bool IsAlive()
        {
            Animator anim = GetComponent<Animator>();
            if (anim)
            {
                AnimatorStateInfo state = anim.GetCurrentAnimatorStateInfo(0);
                // Only layer 0 is checked, and normalizedTime reaches 1 once the current state has
                // played through, so a looping state counts as done after its first pass.
                if (state.normalizedTime < 1)
                {
                    return true;
                }
            }
            if (particleSystem && particleSystem.IsAlive())
            {
                return true;
            }

            //子供の情報を調べに行く
            for (int i = 0; i < transform.childCount; i++)
            {
                // Relies on AddScript having put the component on every child.
                if (transform.GetChild(i).GetComponent<AutoDestructor>().IsAlive())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
