/*
 * Gives the V20 courseware a CourseFaultModel that adds no behaviour of its own.
 */
namespace RalvoRo.PlayerCore.Courseware
{
    class CourseFaultModelV20 : CourseFaultModel
    {

        public CourseFaultModelV20()
        {
            // no implement here
        }
        
    }
}
