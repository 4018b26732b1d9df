int foam_placeholder;
