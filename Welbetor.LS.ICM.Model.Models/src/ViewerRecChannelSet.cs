/*
 * Joins recorder channels, viewer channels and image queries that share one channel number into
 * triples, one per matching combination.
 */
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    public class ViewerRecChannelSet
    {
        public static IEnumerable<ViewerRecChannelSet> Create(List<Channel> recChannels, List<Channel> viewerChannels, List<ImageExistsQuery> existsQuery)
        {
            // Cross joins all three lists and then filters, so duplicate numbers multiply the
            // results; evaluation is deferred until the sequence is enumerated.
            return recChannels
                .SelectMany(recCh => viewerChannels, (recCh, viewCh) => new { recCh, viewCh })
                .SelectMany(a => existsQuery, (a, exitsQ) => new { a, exitsQ })
                .Where(a => a.a.recCh.Number == a.a.viewCh.Number && a.a.recCh.Number == a.exitsQ.ChannelNumber)
                .Select(a => new ViewerRecChannelSet { RecChannel = a.a.recCh, ViewChannel = a.a.viewCh, ImageExistsQuery = a.exitsQ });
        }

        public Channel RecChannel { get; set; }

        public Channel ViewChannel { get; set; }

        public ImageExistsQuery ImageExistsQuery { get; set; }
    }
}
