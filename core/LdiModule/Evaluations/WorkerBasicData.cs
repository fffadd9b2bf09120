/*
 * Basic worker data: name, last name and blood type.
 */
namespace Peltafen.Compliance.LdiModule.Evaluations
{
    public class WorkerBasicData
    {
        public string Name { get; set; }
        public string LastName { get; set; }
        public string BloodType { get; set; }
    }
}
