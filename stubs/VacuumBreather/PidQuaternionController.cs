// Stand-in for the VacuumBreather PID library's quaternion controller (plain, not the vendor's code):
// the game only constructs it with its three gains.
namespace VacuumBreather
{
    public class PidQuaternionController
    {
        public PidQuaternionController(float kp, float ki, float kd) { }
    }
}
