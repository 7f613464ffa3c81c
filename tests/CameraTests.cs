/*
 * After a walk and a shake, checks that the camera holder settles at the x midway between P1 and
 * P2 and that the camera's local offset, knocked off its rest of (0, 0.87, -10) 0.3 s in, returns
 * there within 0.01 two seconds later.
 */
using JALMENIA.BB;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
    public class CameraTests
    {
        [Fact]
        public void HolderEasesToTheFightersMidpointWhileTheShakeEasesBack()
        {
            ToVersusMatch();
            Keys("D 0.5");
            ShakeCamera.singleton.Shake();
            Wait(0.3f);
            Vector3 shaken = CameraHolder.singleton.camTrans.localPosition;
            Wait(2);
            float mid = (P1.transform.position.x + P2.transform.position.x) / 2;
            Assert.Equal(mid, CameraHolder.singleton.transform.position.x, 1);
            Vector3 rest = new Vector3(0, 0.87f, -10);
            Assert.True(Vector3.Distance(rest, shaken) > 0.01f);
            Assert.True(Vector3.Distance(rest, CameraHolder.singleton.camTrans.localPosition) < 0.01f);
        }
    }
}
