/*
 * Customer name parts from a booking overview; CustomerFullName joins only First and Last with a
 * space, and string concatenation treats null parts as empty.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Booking
{
    public class CustomerName
    {
        public string First { get; set; }
        public string Last { get; set; }
        public string Middle { get; set; }
        public string Initials { get; set; }
        public string CustomerFullName
        {
            get
            {
                return this.First + " " + this.Last;
            }
        }
    }
}
