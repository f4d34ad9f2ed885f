/*
 * Lists the kinds of sky object that a catalogue place can be classed as; the place tests read
 * EmissionNebula and SupernovaRemnant from a Place's Classification attribute.
 */
namespace FromTerraViewer {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The order of the members sets their number values; names are what the catalogue Classification
    /// attribute is parsed from.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.SerializableAttribute()]
    public enum Classification {
        
        /// <summary>
        /// Star has the value 0, so a Classification field left at its default reads as Star.
        /// </summary>
        Star,
        
        Supernova,
        
        BlackHole,
        
        NeutronStar,
        
        DoubleStar,
        
        MultipleStars,
        
        Asterism,
        
        Constellation,
        
        OpenCluster,
        
        GlobularCluster,
        
        NebulousCluster,
        
        Nebula,
        
        /// <summary>
        /// EmissionNebula is 12, because each of the twelve members above it takes one value
        /// counting up from 0.
        /// </summary>
        EmissionNebula,
        
        PlanetaryNebula,
        
        ReflectionNebula,
        
        DarkNebula,
        
        GiantMolecularCloud,
        
        SupernovaRemnant,
        
        InterstellarDust,
        
        Quasar,
        
        Galaxy,
        
        SpiralGalaxy,
        
        IrregularGalaxy,
        
        EllipticalGalaxy,
        
        Knot,
        
        PlateDefect,
        
        ClusterOfGalaxies,
        
        OtherNGC,
        
        Unidentified,
        
        SolarSystem,
        
        /// <summary>
        /// Unfiltered is 30, and adding a member anywhere above it shifts this value and every
        /// later one by one.
        /// </summary>
        Unfiltered,
        
        Stellar,
        
        StellarGroupings,
        
        Nebulae,
        
        Galactic,
        
        /// <summary>
        /// Other is the last of 36 members, so its value is 35.
        /// </summary>
        Other,
    }
}
