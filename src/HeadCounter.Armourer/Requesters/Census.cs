/*
 * Queues character identities and downloads each character sheet, returning its characterInfo
 * element. The queue is guarded by _sync, because callers enqueue on their own thread while the
 * worker dequeues on its thread. Parse errors are logged through an ILog obtained from
 * ObjectFactory and yield null, which ArmouryService's Download treats as a failed download.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using StructureMap;
using ZentaRen.Base;

namespace HeadCounter.Armourer.Requesters
{
    public class Census : WebRequester
    {
        private readonly object _sync = new object();
        private readonly Queue<CharacterIdentity> _characterQueue = new Queue<CharacterIdentity>();

        public void EnqueueGetCharacter(CharacterIdentity identity)
        {
            
            lock (_sync)
            {
                // CharacterIdentity does not override Equals, so this check compares references.
                // Two separately built identities with the same region, realm and name are both
                // queued.
                if (!_characterQueue.Contains(identity))
                {
                    _characterQueue.Enqueue(identity);
                }
            }
        }

        public override RequesterDataType GetDataType()
        {
            return RequesterDataType.Character;
        }

        public override bool HasWork()
        {
            lock (_sync)
            {
                return _characterQueue.Count() > 0;
            }
        }

        public override System.Xml.Linq.XElement RequestData(BackgroundWorker worker)
        {
            CharacterIdentity identity;
            lock (_sync)
            {
                // Dequeue throws on an empty queue, so callers check HasWork first, as Download
                // does.
                identity = _characterQueue.Dequeue();
            }
            worker.ReportProgress(0, "Downloading character " + identity.Name);
            return GetCharacter(identity);
        }

        private System.Xml.Linq.XElement GetCharacter(CharacterIdentity identity)
        {
            var uri = GetCharacterUri(identity);
            var data = GetWebData(uri);  
            System.Xml.Linq.XElement character = null;           
            // GetWebData returns an empty string when every attempt failed, and that case also
            // ends in null.
            if(!string.IsNullOrEmpty(data))
            {
                try
                {
                    character =
                    System.Xml.Linq.XElement.Parse(data)
                        .Element("characterInfo");
                }
                catch (Exception ex)
                {
                    ObjectFactory.GetInstance<ILog<Census>>().
                        Error("Error looking for characterInfo in XML : " + ex.Message);
                }
            }
            return character;
        }

        private Uri GetCharacterUri(CharacterIdentity identity)
        {
            return new Uri(string.Format("http://{0}.wowarmory.com/character-sheet.xml?r={1}&cn={2}", identity.Region, identity.Realm, identity.Name));
        }
    }
}
