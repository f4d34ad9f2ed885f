namespace FromTerraViewer {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The order of the members sets their number values; names are what the catalogue Projection
    /// attribute is parsed from.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.SerializableAttribute()]
    public enum ProjectionType {
        
        Mercator,
        
        Equirectangular,
        
        Tangent,
        
        Tan,
        
        Toast,
        
        Spherical,
        
        SkyImage,
        
        Plotted,
        
        Healpix,
    }
}
