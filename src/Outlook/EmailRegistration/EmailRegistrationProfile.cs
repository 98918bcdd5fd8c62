/*
 * A data holder pairing a numeric Id with a display Name.
 */
namespace Syvato.Client.Outlook.EmailRegistration
{
    public class EmailRegistrationProfile
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
