/*
 * Turns an imported head-count raid into a stored Raid. ImportRaid copies the raid's header, then
 * resolves its raiders, asking through a dialog how to handle characters the guild doesn't know.
 * It then copies the loot, with ignored raiders' loot already skipped. Finally it saves the raid
 * to the history, reruns the calculation service and backs up the XML data directory. These steps
 * must run in this order, because raider choices decide which loot is ignored and the backup must
 * capture the committed raid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaRen.HeadCounter.Data;
using ZentaRen.HeadCounter.ViewModels;
using ZentaRen.HeadCounter.Data.Interfaces;
using StructureMap;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Dialogs;
using ZentaRen.HeadCounter.Services.Backup;

namespace ZentaRen.HeadCounter.Services
{
    public class HeadCountRaidImporter
    {
        readonly static IGuild Guild = ObjectFactory.GetInstance<IGuild>();
        readonly IRaidHistory RaidHistory = ObjectFactory.GetInstance<IRaidHistory>();
        readonly static ICalculationService CalculationService = ObjectFactory.GetInstance<ICalculationService>();

        HeadCountRaidViewModel _headCountRaid;

        public HeadCountRaidImporter(HeadCountRaidViewModel headCountRaid)
        {
            _headCountRaid = headCountRaid;
        }

        public void ImportRaid()
        {
            var raid = new Data.Models.Raid { Date = _headCountRaid.RaidDate, 
                                                       Difficulty = _headCountRaid.Difficulty, 
                                                       Zone = _headCountRaid.Zone, 
                                                       Optional = _headCountRaid.Optional
                                            };

            // Must run before AddLoot because it sets Ignore on loot won by raiders the user chose
            // to ignore.
            AddRaiders(raid);
            AddLoot(raid);
            CommitRaid(raid);
            Backup();
        }

        private void Backup()
        {
            IBackupService backup = ObjectFactory.GetInstance<IBackupService>();
            backup.ArchiveLocation = Constants.BackupDirectory;
            backup.DataLocation = Constants.XmlDirectory;
            // Only files matching this pattern in the XML data directory are archived.
            backup.DataWildcard = "/*.xml";
            backup.Backup();
        }

        private void AddRaiders(Data.Models.Raid raid)
        {
            var newRaiders = GetNewRaiders();
            // Dialogs are only needed when at least one unknown, non-ignored raider is present.
            if(newRaiders.Count() > 0)
            {
                AddNewRaidersToGuild(newRaiders);
            }
            _headCountRaid.Raiders.Where(r => !r.Ignore).ForEach(r => raid.AddRaider(r.Name, r.ActualMinutes));

            // Loot is matched to ignored raiders by exact name equality between looter and raider.
            IgnoreLootForIgnoredRaiders();
        }

        private void IgnoreLootForIgnoredRaiders()
        {
            var lootToIgnore = from raider in _headCountRaid.Raiders
                        where raider.Ignore 
                        join loot in _headCountRaid.Loot on raider.Name equals loot.LooterName into raiderLoot
                        from l in raiderLoot
                        select l;

            lootToIgnore.ForEach(l => l.Ignore = true);
        }

        private void AddLoot(Data.Models.Raid raid)
        {
            var lootToAdd = from l in _headCountRaid.Loot
                            where !l.Ignore
                            select l;

            foreach (var loot in lootToAdd)
            {
                // Looter text doubles as an outcome marker. "Disenchanted" gives the Disenchanted
                // outcome with a null looter, while "Alice" gives Won with "Alice" kept as the
                // looter. The loot view model's LooterName is overwritten in place.
                var outcome = ParseOutcome(loot.LooterName);
                if(outcome != Data.Models.LootOutcome.Won)
                    loot.LooterName = null;

                raid.AddLoot(loot.Id, loot.Time, loot.Name, loot.Boss, loot.LooterName, outcome);
            }
            
        }

        private void CommitRaid(Data.Models.Raid raid)
        {
            RaidHistory.AddRaid(raid);
            // Rerun after every addition so derived figures include the new raid.
            CalculationService.Process();
        }

        private IEnumerable<HeadCountRaiderViewModel> GetNewRaiders()
        {
            var result = _headCountRaid.Raiders.Where(r => r.IsNewRaider && !r.Ignore);

            return result;
        }

        private void AddNewRaidersToGuild(IEnumerable<HeadCountRaiderViewModel> newRaiders)
        {
            // Captured once before the loop: if the guild starts empty, every new raider is added
            // directly without a dialog, even after the first addition makes it non-empty.
            bool guildIsEmpty = Guild.NumberOfRaiders == 0;
            foreach (var newRaider in newRaiders)
            {
                if(!guildIsEmpty)
                {
                    NewRaiderQueryDialog dialog = new NewRaiderQueryDialog(newRaider.Name, newRaider.Class, newRaider.Race, _headCountRaid.RaidDate);
                    bool? chosen = dialog.ShowDialog();

                    // Closing the dialog any way other than a true result counts as ignoring the
                    // raider, the same as pressing Cancel.
                    if(chosen != true || dialog.Controller.IgnoreRaider)
                    {
                        newRaider.Ignore = true;
                    }
                }
                else
                {
                    Guild.AddRaider(newRaider.Name, newRaider.Class, newRaider.Race, _headCountRaid.RaidDate);

                }
            }
        }

        private Data.Models.LootOutcome ParseOutcome(string outcomeText)
        {
            // Matching is exact and case-sensitive; any other text, including null, is treated as
            // a winning player's name.
            if (outcomeText == "Bank")
                return Data.Models.LootOutcome.Banked;
            else if (outcomeText == "Disenchanted")
                return Data.Models.LootOutcome.Disenchanted;
            else if (outcomeText == "Offspec")
                return Data.Models.LootOutcome.Offspec;
            else
                return Data.Models.LootOutcome.Won;
        }
    }
}
