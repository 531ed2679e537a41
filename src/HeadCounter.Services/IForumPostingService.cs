/*
 * Contract for posting guild, raid and raider content to a forum, including a raider's gear and
 * attendance separately.
 */
using System.Collections.Generic;
using ZentaRen.HeadCounter.Data.Models;

namespace ZentaRen.HeadCounter.Services
{
    public interface IForumPostingService
    {
        void PostGuildSummary(IEnumerable<Raider> raiders);
        void PostRaid(Raid raid);
        void PostRaider(Raider raider);
        void PostRaiderGear(Raider raider);
        void PostRaiderAttendance(Raider raider);
    }
}
