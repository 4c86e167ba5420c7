/*
 * Stateless data component: GetData returns a new empty Data on each call, the other overrides do
 * nothing, and Data reports null, not an empty list, for asset references.
 */
using System.Collections.Generic;

namespace GarreDex.Core.Components
{
    public class DefaultComponent : DataComponentBase
    {
        public override void AfterDeserialization()
        { }

        public override DataBase GetData()
        {
            return new Data();
        }
        public override void SetData(DataBase data)
        { }

        public class Data : DataBase
        {
            public override List<string> GetAssetReferences()
            {
                return null;
            }
        }
    }
}
