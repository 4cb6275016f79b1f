(function () {
  "use strict";

  window.addEventListener("load", function () {
    var preloader = document.getElementById("preloader");
    if (preloader) preloader.remove();
  });

  var backtotop = document.querySelector(".back-to-top");
  if (backtotop) {
    var toggleBacktotop = function () {
      backtotop.classList.toggle("active", window.scrollY > 100);
    };
    window.addEventListener("load", toggleBacktotop);
    document.addEventListener("scroll", toggleBacktotop);
  }

  var toggle = document.querySelector(".mobile-nav-toggle");
  if (toggle) {
    toggle.addEventListener("click", function () {
      document.getElementById("navbar").classList.toggle("navbar-mobile");
      toggle.classList.toggle("bi-list");
      toggle.classList.toggle("bi-x");
    });
  }
})();
